/*
 * Reads spaces as FullSpace objects in two stages. One query selects the spaces with tenant name,
 * location and current contract id, and LoadAsync then fetches the referenced assets, asset
 * objects, floors and contracts in batch queries keyed by id arrays and attaches them to each row.
 * Lookups, search and stats all go through SpaceSql, so they share its aliases and its
 * current-lease rule. Search and stats build their filter with SpaceSql.Where, which writes into a
 * DynamicParameters object, and that same object must then reach the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.SpaceAgg
{
    /// <summary>
    /// Spaces, table "spaces", read with their asset, building, floor, address (the building's,
    /// else the asset's), current lease (see <see cref="SpaceSql"/>) and all contracts, each
    /// with its master contract and client.
    /// </summary>
    public class FullSpaceRepository : Repository<FullSpace>, IFullSpaceRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Sort names of the space search and their columns.
        /// </summary>
        private static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>
        {
            { "asset", "a.name" },
            { "tower", "ao.name" },
            { "floor", "f.\"order\"" },
            { "number", "s.numericnumber" },
            { "unit", "s.numericnumber" },
            { "type", "s.type" },
            { "area", "s.rentablearea" },
            { "rentablearea", "s.rentablearea" },
            { "askingprice", "COALESCE(s.minaskingprice, s.maxaskingprice)" },
            { "availability", "s.availabilitydate" },
            { "tenant", "tenantname" },
            { "inplacerent", "cc.inplacerent" },
            { "expiration", "cc.endsat" },
            { "status", "cc.startsat" }
        };

        /// <summary>
        /// Asset objects and clients are joined after SpaceSql.From because the client is found
        /// through the current lease cc. tenantname prefers the client's short name, and location
        /// prefers the building's over the asset's. currentcontractid carries cc.id so that
        /// LoadAsync can pick the current contract.
        /// </summary>
        private const string SelectSql =
            @"SELECT s.*, COALESCE(cl.shortname, cl.name) AS tenantname, COALESCE(ao.location, a.location) AS location, cc.id AS currentcontractid"
            + SpaceSql.From +
            @" LEFT JOIN assetobjects ao ON ao.id = s.assetobjectid
               LEFT JOIN clients cl ON cl.id = cc.clientid";

        public FullSpaceRepository(string connectionStringName = DefaultConnectionName)
            : base("Spaces", connectionStringName)
        {
        }

        public async Task<FullSpace> GetFullByKeys(int id, int assetId, int localeId)
        {
            // Both the space id and the asset id must match; the result is null when no row does.
            return (await LoadAsync(" WHERE s.id = @id AND s.assetid = @assetId", new DynamicParameters(new { id, assetId })).ConfigureAwait(false)).FirstOrDefault();
        }

        public Task<IEnumerable<FullSpace>> GetFullByIds(int[] spaceIds)
        {
            // A null array becomes empty, which matches no rows, so LoadAsync returns an empty
            // result without running its extra queries.
            return LoadAsync(" WHERE s.id = ANY(@spaceIds) ORDER BY s.id", new DynamicParameters(new { spaceIds = spaceIds ?? new int[0] }));
        }

        public Task<IEnumerable<FullSpace>> FindByCriteriaAsync(int[] assetIds, int? brokerId, int availability, int? status, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo,
            decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes,
            string[] cities, int[] markets, int localeId, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            Logger.Debug($"FullSpaceRepository: searching spaces sorted by {sortBy}, page {pageNumber} of {pageSize}");
            var parameters = new DynamicParameters();
            // Where adds its parameters to this object and OrderAndPage adds the paging ones, so
            // the query must get this same object.
            var where = SpaceSql.Where(parameters, assetIds, brokerId, availability, status, areaFrom, areaTo, askFrom, askTo, inPlaceFrom, inPlaceTo,
                contractExpFrom, contractExpTo, floorFrom, floorTo, towers, officeTypes, cities, markets);
            // Sort names map through SortColumns, unknown ones fall back to a.name, and s.id
            // orders ties. For example, sortBy "Area", direction 1, page 3, size 20 gives ORDER BY
            // s.rentablearea DESC NULLS LAST, s.id LIMIT 20 OFFSET 40.
            return LoadAsync(where + SpaceSql.OrderAndPage(parameters, SortColumns, sortBy, "a.name", "s.id", sortDirection, pageNumber, pageSize), parameters);
        }

        /// <summary>
        /// Area of the matching spaces: all, vacant and occupied now, and occupied by leases
        /// ending within one, three, six and twelve months.
        /// </summary>
        public Task<SpaceStats> GetSpaceStatsByCriteriaAsync(int[] assetIds, int? brokerId, int availability, int? areaFrom, int? areaTo, decimal? askFrom, decimal? askTo,
            decimal? inPlaceFrom, decimal? inPlaceTo, DateTime? contractExpFrom, DateTime? contractExpTo, int? floorFrom, int? floorTo, int[] towers, int[] officeTypes)
        {
            var parameters = new DynamicParameters();
            // Status, cities and markets are passed as null, so the stats never filter by them.
            var where = SpaceSql.Where(parameters, assetIds, brokerId, availability, null, areaFrom, areaTo, askFrom, askTo, inPlaceFrom, inPlaceTo,
                contractExpFrom, contractExpTo, floorFrom, floorTo, towers, officeTypes, null, null);
            // Vacant area is total area minus the area under a lease that has started. Each
            // expiring column counts started leases that end before today plus the interval. A
            // lease ending in two months falls in the three, six and twelve month columns but not
            // in the one month column, and an open-ended lease falls in none.
            return QueryFirstOrDefaultAsync<SpaceStats>(
                @"SELECT COALESCE(SUM(s.rentablearea), 0) AS TotalSpacesArea,
                         COALESCE(SUM(s.rentablearea), 0) - " + SpaceSql.OccupiedArea + @" AS TotalVacantSpacesArea,
                         " + SpaceSql.OccupiedArea + @" AS TotalOccupiedSpacesArea,
                         " + Expiring("1 month") + @" AS ExpiresInOneMonthArea,
                         " + Expiring("3 months") + @" AS ExpiresInThreeMonthArea,
                         " + Expiring("6 months") + @" AS ExpiresInSixMonthArea,
                         " + Expiring("1 year") + @" AS ExpiresInOneYearArea,
                         COUNT(*)::int AS TotalItemsCount"
                + SpaceSql.From + where,
                parameters);
        }

        private static string Expiring(string interval)
        {
            // The interval text goes straight into a PostgreSQL interval literal. cc.endsat is
            // never before today, because the current-lease join requires that.
            return $"COALESCE(SUM(CASE WHEN cc.startsat <= CURRENT_DATE AND cc.endsat < CURRENT_DATE + interval '{interval}' THEN s.rentablearea END), 0)";
        }

        /// <summary>
        /// The spaces the condition (and order) selects, with their related rows.
        /// </summary>
        private async Task<IEnumerable<FullSpace>> LoadAsync(string condition, DynamicParameters parameters)
        {
            var rows = (await QueryAsync<Row>(SelectSql + condition, parameters).ConfigureAwait(false)).ToList();
            if (rows.Count == 0)
            {
                // No spaces means no ids, so the four related queries are skipped.
                return rows;
            }

            // One parameter object holds every id array; each query below names only the array it
            // needs.
            var ids = new
            {
                spaceIds = rows.Select(r => r.Id).ToArray(),
                assetIds = rows.Select(r => r.AssetId).Distinct().ToArray(),
                objectIds = rows.Select(r => r.AssetObjectId).Distinct().ToArray(),
                floorIds = rows.Select(r => r.FloorId).Distinct().ToArray()
            };
            var assets = (await QueryAsync<Asset>("SELECT * FROM assets WHERE id = ANY(@assetIds)", ids).ConfigureAwait(false)).ToDictionary(a => a.Id);
            var objects = (await QueryAsync<AssetObject>("SELECT * FROM assetobjects WHERE id = ANY(@objectIds)", ids).ConfigureAwait(false)).ToDictionary(o => o.Id);
            var floors = (await QueryAsync<Floor>("SELECT * FROM floors WHERE id = ANY(@floorIds)", ids).ConfigureAwait(false)).ToDictionary(f => f.Id);
            // Dapper splits each row at its Id columns into contract, master contract and client.
            // Archived master contracts are left out. Each space's contracts are ordered by master
            // contract start, then by id.
            var contracts = (await RunAsync(null, (c, t) => c.QueryAsync<Contract, MasterContract, Client, Contract>(
                @"SELECT c.*, m.*, cl.*
                  FROM contracts c
                  JOIN mastercontracts m ON m.id = c.mastercontractid
                  JOIN clients cl ON cl.id = m.clientid
                  WHERE c.spaceid = ANY(@spaceIds) AND NOT m.isarchived
                  ORDER BY m.startsat, c.id",
                (contract, masterContract, client) =>
                {
                    // Links the client to its master contract and the master contract to the
                    // contract, so each contract carries both.
                    masterContract.Client = client;
                    contract.MasterContract = masterContract;
                    return contract;
                },
                ids, t)).ConfigureAwait(false)).ToLookup(c => c.SpaceId);
            foreach (var row in rows)
            {
                // A related row missing from its query leaves the property null; floors can be
                // absent because SpaceSql.From joins them with LEFT JOIN.
                row.Asset = assets.TryGetValue(row.AssetId, out var asset) ? asset : null;
                row.AssetObject = objects.TryGetValue(row.AssetObjectId, out var assetObject) ? assetObject : null;
                row.Floor = floors.TryGetValue(row.FloorId, out var floor) ? floor : null;
                // A lookup gives an empty sequence for a space with no contracts, so Contracts is
                // never null.
                row.Contracts = contracts[row.Id].ToList();
                // The current lease is filtered more narrowly than the contracts query (unarchived
                // and not ended), so a set CurrentContractId is always in the list; otherwise
                // Contract stays null.
                row.Contract = row.Contracts.FirstOrDefault(c => c.Id == row.CurrentContractId);
            }

            return rows;
        }

        /// <summary>
        /// A space row with the id of its current contract.
        /// </summary>
        private class Row : FullSpace
        {
            /// <summary>
            /// Filled from the currentcontractid column of SelectSql; null when the space has no
            /// current lease.
            /// </summary>
            public int? CurrentContractId { get; set; }
        }
    }
}
