/*
 * Exposes the contracts of executed master contracts through the generic base repository, built
 * with "ExecutedContracts" and a connection string name that defaults to the base's.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;

namespace Melvanex.DataAccess.Repositories.ExecutedDealAgg
{
    /// <summary>
    /// Contracts of executed master contracts, table "executedcontracts".
    /// </summary>
    public class ExecutedContractRepository : Repository<ExecutedContract>, IExecutedContractRepository
    {
        public ExecutedContractRepository(string connectionStringName = DefaultConnectionName)
            : base("ExecutedContracts", connectionStringName)
        {
        }
    }
}
