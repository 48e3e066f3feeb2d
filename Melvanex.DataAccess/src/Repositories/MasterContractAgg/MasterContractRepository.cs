/*
 * Master contract repository over the MasterContracts table that adds raw SQL reads. It reads the
 * asset ids and contract ids reached through a master contract's contracts, in async and blocking
 * forms. It also totals the in-place and incoming area for tenant statistics. The async and
 * blocking asset-id reads share one SQL text so they return the same ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.GlobalStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Master contracts, table "mastercontracts".
    /// </summary>
    public class MasterContractRepository : Repository<MasterContract>, IMasterContractRepository
    {
        /// <summary>
        /// DISTINCT collapses repeats, so two contracts on spaces of one asset yield that asset id
        /// once. An unknown master contract yields an empty list.
        /// </summary>
        private const string AssetIdsSql =
            @"SELECT DISTINCT s.assetid
              FROM contracts c
              JOIN spaces s ON s.id = c.spaceid
              WHERE c.mastercontractid = @masterContractId";

        public MasterContractRepository(string connectionStringName = DefaultConnectionName)
            : base("MasterContracts", connectionStringName)
        {
        }

        public Task<IEnumerable<int>> GetAssetIdByMasterContractId(int masterContractId)
        {
            return QueryAsync<int>(AssetIdsSql, new { masterContractId });
        }

        /// <summary>
        /// Blocking twin of GetAssetIdByMasterContractId for callers outside async code, using the
        /// same query.
        /// </summary>
        public IEnumerable<int> GetAssetIdByMasterContractIdSync(int masterContractId)
        {
            return Query<int>(AssetIdsSql, new { masterContractId });
        }

        public IEnumerable<int> GetContractIdsByMasterContractIdSync(int masterContractId)
        {
            return Query<int>("SELECT id FROM contracts WHERE mastercontractid = @masterContractId", new { masterContractId });
        }

        /// <summary>
        /// Area under unarchived master contracts running today (in place) and starting later
        /// (incoming), over the matching assets.
        /// </summary>
        public Task<TenantsGlobalStats> GetGlobalStatsAsync(int[] assetIds, string[] cities, int[] marketIds, int? brokerId)
        {
            // Area counts as in place when the master contract started on or before today and has
            // no end or ends today or later. It counts as incoming when the contract starts after
            // today. For example, contracts of 100 and 50 under a running master contract add 150
            // in place. COALESCE turns an empty sum into 0. The noX flags skip a filter for an
            // empty array, since ANY over an empty array matches nothing.
            return QueryFirstOrDefaultAsync<TenantsGlobalStats>(
                @"SELECT
                    COALESCE(SUM(CASE WHEN m.startsat <= @today AND (m.endsat IS NULL OR m.endsat >= @today) THEN c.rentablearea END), 0) AS TotalInplaceArea,
                    COALESCE(SUM(CASE WHEN m.startsat > @today THEN c.rentablearea END), 0) AS TotalIncomingArea
                  FROM mastercontracts m
                  JOIN contracts c ON c.mastercontractid = m.id
                  JOIN spaces s ON s.id = c.spaceid
                  JOIN assets a ON a.id = s.assetid
                  WHERE NOT m.isarchived
                    AND (@brokerId IS NULL OR m.brokerid = @brokerId)
                    AND (@noAssets OR a.id = ANY(@assetIds))
                    AND (@noCities OR a.location->>'City' = ANY(@cities))
                    AND (@noMarkets OR a.marketid = ANY(@marketIds))",
                new
                {
                    today = DateTime.Today,
                    brokerId,
                    noAssets = assetIds == null || assetIds.Length == 0,
                    assetIds = assetIds ?? new int[0],
                    noCities = cities == null || cities.Length == 0,
                    cities = cities ?? new string[0],
                    noMarkets = marketIds == null || marketIds.Length == 0,
                    marketIds = marketIds ?? new int[0]
                });
        }
    }
}
