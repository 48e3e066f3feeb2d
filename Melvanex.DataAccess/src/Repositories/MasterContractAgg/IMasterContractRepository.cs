/*
 * Master contract repository adding the asset ids under a master contract and tenant area
 * statistics.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.GlobalStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Master contracts (leases of a client).
    /// </summary>
    public interface IMasterContractRepository : IRepository<MasterContract>
    {
        Task<IEnumerable<int>> GetAssetIdByMasterContractId(int masterContractId);

        /// <summary>
        /// Empty or null filter arrays and a null brokerId leave the totals unrestricted.
        /// </summary>
        Task<TenantsGlobalStats> GetGlobalStatsAsync(int[] assetIds, string[] cities, int[] marketIds, int? brokerId);
    }
}
