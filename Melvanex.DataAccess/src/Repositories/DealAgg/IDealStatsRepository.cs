/*
 * Declares the four dashboard queries of DealStatsRepository; each takes a nullable broker id, and
 * only the top deals take a locale.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deal statistics for the dashboards.
    /// </summary>
    public interface IDealStatsRepository
    {
        /// <summary>
        /// Parameter order is assets, markets, cities, then broker.
        /// </summary>
        Task<DealsStagesStats> GetDealStagesStats(int[] assetIds, int[] marketIds, string[] cities, int? brokerId);

        Task<IEnumerable<Deal>> GetTopDeals(IList<DealStages> stages, int? brokerId, int localeId);

        Task<IEnumerable<RecentDeal>> GetRecentDeals(int? brokerId);

        Task<IEnumerable<DealActivitiesStatsItem>> GetActivitiesStats(int? brokerId);
    }
}
