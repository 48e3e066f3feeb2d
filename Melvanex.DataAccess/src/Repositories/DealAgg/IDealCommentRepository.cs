/*
 * Adds lookups to the generic deal comment repository that return comment search items rather than
 * stored comments, either singly, by page or as the latest ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Comments on deals.
    /// </summary>
    public interface IDealCommentRepository : IRepository<DealComment>
    {
        Task<DealCommentSearchItem> FindByCommentIdAsync(int commentId);

        /// <summary>
        /// No ordering is declared for the page.
        /// </summary>
        Task<IEnumerable<DealCommentSearchItem>> FindByDealIdAsync(int dealId, int offset, int count);

        Task<DealCommentSearchItem> FindLastForDealAsync(int dealId);

        Task<IEnumerable<DealCommentSearchItem>> FindLastForDealsByClientIdAsync(int clientId);
    }
}
