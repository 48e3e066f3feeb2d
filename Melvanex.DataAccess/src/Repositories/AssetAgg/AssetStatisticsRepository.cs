using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.AssetAgg;

namespace Melvanex.DataAccess.Repositories.AssetAgg
{
    /// <summary>
    /// Area totals over unarchived spaces: rentable, occupied (leased now), vacant (the rest) and
    /// available area, and the number of assets; broker-wide totals leave archived assets out.
    /// </summary>
    public class AssetStatisticsRepository : RepositoryBase, IAssetStatisticsRepository
    {
        private const string Sql =
            @"SELECT COALESCE(SUM(s.rentablearea), 0) AS TotalRentableArea,
                     " + SpaceSql.OccupiedArea + @" AS Occupancy,
                     COALESCE(SUM(s.rentablearea), 0) - " + SpaceSql.OccupiedArea + @" AS Vacancy,
                     COALESCE(SUM(CASE WHEN s.isavailable THEN s.rentablearea END), 0) AS Availability,
                     (SELECT COUNT(*) FROM assets a WHERE (@assetId IS NULL AND a.state <> 3 OR a.id = @assetId)
                        AND (@brokerId IS NULL OR a.brokerid = @brokerId))::int AS Count
              FROM assets a
              JOIN spaces s ON s.assetid = a.id AND NOT s.isarchived"
            + SpaceSql.CurrentContractJoin +
            @"WHERE (@assetId IS NULL AND a.state <> 3 OR a.id = @assetId) AND (@brokerId IS NULL OR a.brokerid = @brokerId)";

        public AssetStatisticsRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        /// <summary>
        /// Totals of one asset, or of every asset when assetId is null; a null broker id means any broker.
        /// </summary>
        public Task<AssetExtendedStatistics> GetExtendedAsync(int? assetId, int? brokerId)
        {
            return QueryFirstOrDefaultAsync<AssetExtendedStatistics>(Sql, new { assetId, brokerId });
        }

        public Task<AssetExtendedStatistics> GetByIdAsync(int assetId)
        {
            return GetExtendedAsync(assetId, null);
        }
    }
}
