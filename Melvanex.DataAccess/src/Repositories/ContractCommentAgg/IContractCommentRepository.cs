/*
 * Declares the contract comment reads over IRepository<ContractComment>: one comment by id, and a
 * page of a master contract's comments by offset and count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ContractCommentAgg;

namespace Melvanex.DataAccess.Repositories.ContractCommentAgg
{
    /// <summary>
    /// Comments on master contracts.
    /// </summary>
    public interface IContractCommentRepository : IRepository<ContractComment>
    {
        Task<ContractCommentSearchItem> FindByCommentIdAsync(int commentId);

        Task<IEnumerable<ContractCommentSearchItem>> FindByContractIdAsync(int contractId, int offset, int count);
    }
}
