/*
 * Asset queries beyond the generic repository: a filtered list, a paged search with area and
 * occupancy per asset, value ranges over one asset's spaces, the list of cities, and global
 * totals. Each query builds a list of SQL conditions and a DynamicParameters together: Filter
 * supplies the shared broker, asset, city and market conditions through SpaceSql.Add. The method
 * then appends its own conditions, and Where joins them all with AND. Every query except
 * GetFiltered leaves out assets with state 3.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.GlobalStatsAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Assets, table "assets"; a null broker id means any broker, an empty filter list filters nothing.
    /// </summary>
    public class AssetRepository : Repository<Asset>, IAssetRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Sort names of the asset search and their columns.
        /// </summary>
        private static readonly Dictionary<string, string> SortColumns = new Dictionary<string, string>
        {
            { "name", "a.name" },
            { "city", "a.location->>'City'" },
            { "address", "a.location->>'StreetAddress'" },
            { "market", "a.marketid" },
            { "state", "a.state" },
            { "totalrentablearea", "st.totalrentablearea" },
            { "area", "st.totalrentablearea" },
            { "occupancy", "st.occupancy" }
        };

        public AssetRepository(string connectionStringName = DefaultConnectionName)
            : base("Assets", connectionStringName)
        {
        }

        /// <summary>
        /// Unlike the other queries, this one does not exclude state 3 and filters on the given
        /// asset states instead.
        /// </summary>
        public Task<IEnumerable<Asset>> GetFiltered(int[] assets, string[] cities, int[] markets, int[] assetStates, int? brokerId)
        {
            var parameters = new DynamicParameters();
            var conditions = Filter(parameters, brokerId, assets, cities, markets);
            SpaceSql.Add(conditions, parameters, "a.state = ANY(@assetStates)", "assetStates", SpaceSql.Any(assetStates));
            // Ordering by id after name keeps assets with the same name in a fixed order.
            return QueryAsync<Asset>("SELECT a.* FROM assets a" + Where(conditions) + " ORDER BY a.name, a.id", parameters);
        }

        /// <summary>
        /// A page (1-based) of unarchived assets with their rentable and occupied area; the name
        /// and address match case-insensitively anywhere in the text.
        /// </summary>
        public async Task<IEnumerable<Asset>> FindByCriteriaWithStats(int? brokerId, int[] marketIds, string assetName, string assetAddress, int[] assetIds, string[] cities,
            string sortBy, int sortDirection, int pageNumber, int pageSize)
        {
            Logger.Debug($"AssetRepository: searching assets by criteria, page {pageNumber}");
            var parameters = new DynamicParameters();
            var conditions = Filter(parameters, brokerId, assetIds, cities, marketIds);
            // The search never returns assets with state 3, whatever the filters are.
            conditions.Add("a.state <> 3");
            // Pattern gives null for blank text. ILIKE makes the name match case-insensitive.
            SpaceSql.Add(conditions, parameters, "a.name ILIKE @assetName", "assetName", Pattern(assetName));
            // The address text joins Street, StreetAddress, PostCode and City with spaces, and
            // concat_ws skips null fields. So with Street "Main" and StreetAddress "12", the
            // search "Main 12" matches across the two fields.
            SpaceSql.Add(conditions, parameters,
                "concat_ws(' ', a.location->>'Street', a.location->>'StreetAddress', a.location->>'PostCode', a.location->>'City') ILIKE @assetAddress",
                "assetAddress", Pattern(assetAddress));
            // The LATERAL subquery runs once per asset and sums only that asset's unarchived
            // spaces. COALESCE reports 0 rather than NULL as the area of an asset with no spaces,
            // and the LEFT JOIN ... ON true keeps every asset row.
            var sql = @"SELECT a.*, st.totalrentablearea, st.occupancy
                        FROM assets a
                        LEFT JOIN LATERAL (
                            SELECT COALESCE(SUM(s.rentablearea), 0) AS totalrentablearea, " + SpaceSql.OccupiedArea + @" AS occupancy
                            FROM spaces s" + SpaceSql.CurrentContractJoin + @"
                            WHERE s.assetid = a.id AND NOT s.isarchived) st ON true"
                + Where(conditions) + SpaceSql.OrderAndPage(parameters, SortColumns, sortBy, "a.name", "a.id", sortDirection, pageNumber, pageSize);
            // Rows are mapped as AssetWithStats so that totalrentablearea and occupancy fill its
            // properties, then returned typed as Asset.
            return (await QueryAsync<AssetWithStats>(sql, parameters).ConfigureAwait(false)).Cast<Asset>();
        }

        /// <summary>
        /// Lowest and highest area, asking price and current in-place rent over the asset's unarchived spaces.
        /// </summary>
        public Task<AssetRanges> GetAssetRanges(int assetId)
        {
            // The aggregates return one row even when the asset has no spaces. The area and rent
            // bounds then fall back to 0, while the asking prices stay null. For the lower bound a
            // space uses its minimum asking price, or its maximum when it has no minimum. For
            // example, a space with only a maximum of 20 adds 20 to both bounds.
            return QueryFirstOrDefaultAsync<AssetRanges>(
                @"SELECT COALESCE(MIN(s.rentablearea), 0) AS MinRentableArea, COALESCE(MAX(s.rentablearea), 0) AS MaxRentableArea,
                         MIN(COALESCE(s.minaskingprice, s.maxaskingprice)) AS MinAskingPrice, MAX(COALESCE(s.maxaskingprice, s.minaskingprice)) AS MaxAskingPrice,
                         COALESCE(MIN(cc.inplacerent), 0) AS MinInplacePrice, COALESCE(MAX(cc.inplacerent), 0) AS MaxInplacePrice
                  FROM spaces s" + SpaceSql.CurrentContractJoin + @"
                  WHERE s.assetid = @assetId AND NOT s.isarchived",
                new { assetId });
        }

        /// <summary>
        /// The distinct cities of unarchived assets, in order.
        /// </summary>
        public Task<IEnumerable<string>> GetCities(int? brokerId)
        {
            // A null brokerId makes "@brokerId IS NULL" true for every row, so cities of all
            // brokers are listed. Only assets whose City is set are included.
            return QueryAsync<string>(
                @"SELECT DISTINCT a.location->>'City' AS city
                  FROM assets a
                  WHERE a.state <> 3 AND a.location->>'City' IS NOT NULL AND (@brokerId IS NULL OR a.brokerid = @brokerId)
                  ORDER BY city",
                new { brokerId });
        }

        /// <summary>
        /// Number of unarchived assets and the area of their unarchived spaces, all and available.
        /// </summary>
        public Task<GlobalStats> GetGlobalStatsAsync(int[] assetIds, string[] cities, int[] marketIds, int? brokerId)
        {
            var parameters = new DynamicParameters();
            var conditions = Filter(parameters, brokerId, assetIds, cities, marketIds);
            conditions.Add("a.state <> 3");
            // The LEFT JOIN repeats an asset once for each of its spaces, so the count uses
            // DISTINCT; the ::int cast turns COUNT's bigint into an int. An asset with no spaces
            // is still counted and adds 0 area. A CASE without ELSE gives NULL for unavailable
            // spaces, and SUM skips those NULLs.
            return QueryFirstOrDefaultAsync<GlobalStats>(
                @"SELECT COUNT(DISTINCT a.id)::int AS AssetsCount,
                         COALESCE(SUM(s.rentablearea), 0) AS TotalLettableArea,
                         COALESCE(SUM(CASE WHEN s.isavailable THEN s.rentablearea END), 0) AS TotalAvailableArea
                  FROM assets a
                  LEFT JOIN spaces s ON s.assetid = a.id AND NOT s.isarchived" + Where(conditions),
                parameters);
        }

        /// <summary>
        /// Returns a list rather than SQL so that callers can append their own conditions before
        /// calling Where.
        /// </summary>
        private static List<string> Filter(DynamicParameters parameters, int? brokerId, int[] assetIds, string[] cities, int[] marketIds)
        {
            var conditions = new List<string>();
            SpaceSql.Add(conditions, parameters, "a.brokerid = @brokerId", "brokerId", brokerId);
            SpaceSql.Add(conditions, parameters, "a.id = ANY(@assetIds)", "assetIds", SpaceSql.Any(assetIds));
            SpaceSql.Add(conditions, parameters, "a.location->>'City' = ANY(@cities)", "cities", SpaceSql.Any(cities));
            SpaceSql.Add(conditions, parameters, "a.marketid = ANY(@marketIds)", "marketIds", SpaceSql.Any(marketIds));
            return conditions;
        }

        private static string Where(List<string> conditions)
        {
            // An empty list produces no WHERE at all.
            return conditions.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", conditions);
        }

        /// <summary>
        /// "%text%" with the LIKE wildcards in the text escaped, or null for no text.
        /// </summary>
        private static string Pattern(string text)
        {
            // The text is trimmed first, and whitespace-only text counts as no text. For example,
            // "  50% " becomes "%50\%%".
            return string.IsNullOrWhiteSpace(text) ? null : SpecificationSql.ContainsPattern(text.Trim());
        }
    }
}
