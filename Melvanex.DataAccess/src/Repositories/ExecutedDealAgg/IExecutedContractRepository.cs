using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;

namespace Melvanex.DataAccess.Repositories.ExecutedDealAgg
{
    /// <summary>
    /// Contracts of an executed master contract.
    /// </summary>
    public interface IExecutedContractRepository : IRepository<ExecutedContract>
    {
    }
}
