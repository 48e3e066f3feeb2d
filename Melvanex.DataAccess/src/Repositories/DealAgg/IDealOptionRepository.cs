using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Space options offered in a deal.
    /// </summary>
    public interface IDealOptionRepository : IRepository<DealOption>
    {
        /// <summary>
        /// The option with its objects and their spaces.
        /// </summary>
        Task<DealOption> GetByIdAsync(int id);

        Task<IEnumerable<DealOption>> GetByDealIdAsync(int dealId);

        Task RemoveByIdAsync(int id);
    }
}
