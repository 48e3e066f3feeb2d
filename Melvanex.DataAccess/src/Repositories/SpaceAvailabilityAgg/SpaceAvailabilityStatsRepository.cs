/*
 * Keeps one row of total and available area per asset and date, written by an upsert from the
 * asset's current spaces. Reads return these rows summed per date across the assets that a filter
 * selects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg
{
    /// <summary>
    /// Daily availability rows per asset, table "spaceavailabilitystats".
    /// </summary>
    public class SpaceAvailabilityStatsRepository : RepositoryBase, ISpaceAvailabilityStatsRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public SpaceAvailabilityStatsRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        public Task<IEnumerable<SpaceAvailabilityStats>> GetStatsAsync(int[] assets, int[] markets, string[] cities, int? brokerId)
        {
            // Each null or empty filter array sets its no-flag, so its condition is skipped, and
            // is sent as an empty array so the ANY parameter stays an array. The rows of all
            // matching assets are summed per date and returned oldest first.
            return QueryAsync<SpaceAvailabilityStats>(
                @"SELECT st.date AS Date, SUM(st.totalspacesarea) AS TotalSpacesArea, SUM(st.totalavailablearea) AS TotalAvailableArea
                  FROM spaceavailabilitystats st
                  JOIN assets a ON a.id = st.assetid
                  WHERE (@brokerId IS NULL OR st.brokerid = @brokerId)
                    AND (@noAssets OR a.id = ANY(@assets))
                    AND (@noMarkets OR a.marketid = ANY(@markets))
                    AND (@noCities OR a.location->>'City' = ANY(@cities))
                  GROUP BY st.date
                  ORDER BY st.date",
                new
                {
                    brokerId,
                    noAssets = assets == null || assets.Length == 0,
                    assets = assets ?? new int[0],
                    noMarkets = markets == null || markets.Length == 0,
                    markets = markets ?? new int[0],
                    noCities = cities == null || cities.Length == 0,
                    cities = cities ?? new string[0]
                });
        }

        /// <summary>
        /// Totals the asset's unarchived spaces (available ones separately) into the date's row.
        /// </summary>
        public void SetupAvailabilityStatsForAsset(DateTime date, int assetId, int brokerId)
        {
            Logger.Debug($"SpaceAvailabilityStatsRepository: refreshing stats of asset {assetId} for {date:yyyy-MM-dd}");
            // date.Date drops the time, so calls at 09:00 and 17:00 on one day hit the same row,
            // and the later call overwrites it through ON CONFLICT (date, assetid), which needs a
            // unique constraint on those columns. An asset with no unarchived spaces gets a row of
            // zeros.
            Execute(
                @"INSERT INTO spaceavailabilitystats (date, assetid, brokerid, totalspacesarea, totalavailablearea)
                  SELECT @date, @assetId, @brokerId,
                         COALESCE(SUM(s.rentablearea), 0),
                         COALESCE(SUM(CASE WHEN s.isavailable THEN s.rentablearea END), 0)
                  FROM spaces s
                  WHERE s.assetid = @assetId AND NOT s.isarchived
                  ON CONFLICT (date, assetid) DO UPDATE
                  SET brokerid = EXCLUDED.brokerid,
                      totalspacesarea = EXCLUDED.totalspacesarea,
                      totalavailablearea = EXCLUDED.totalavailablearea",
                new { date = date.Date, assetId, brokerId });
        }
    }
}
