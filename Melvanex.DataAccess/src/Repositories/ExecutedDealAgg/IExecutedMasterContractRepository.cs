using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;

namespace Melvanex.DataAccess.Repositories.ExecutedDealAgg
{
    /// <summary>
    /// Master contracts a deal was executed with.
    /// </summary>
    public interface IExecutedMasterContractRepository : IRepository<ExecutedMasterContract>
    {
        /// <summary>
        /// The deal's executed master contract with its contracts, or null.
        /// </summary>
        Task<ExecutedMasterContract> GetByDealId(int dealId);
    }
}
