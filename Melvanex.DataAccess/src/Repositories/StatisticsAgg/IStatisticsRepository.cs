/*
 * Declares the dashboard statistics queries: three over deals that share one filter set, and one
 * over leases that uses the contract search filters.
 */
using System;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.StatisticsAgg;

namespace Melvanex.DataAccess.Repositories.StatisticsAgg
{
    /// <summary>
    /// Global deal and tenant statistics.
    /// </summary>
    public interface IStatisticsRepository
    {
        /// <summary>
        /// A null brokerId, areaFrom or areaTo leaves that filter off, and the area bounds are
        /// inclusive.
        /// </summary>
        Task<ActiveDealsGlobalStats> GetActiveDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes);

        /// <summary>
        /// Rents are weighted by area: 10 per m² on 100 m² and 20 per m² on 300 m² average 17.5.
        /// </summary>
        Task<ExecutedDealsGlobalStats> GetExecutedDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes);

        Task<DeadDealsGlobalStats> GetDeadDealsGlobalStats(int? brokerId, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes);

        /// <summary>
        /// The remaining term is weighted by area: 100 m² with 2 years left and 300 m² with 4 years
        /// left give 3.5 years.
        /// </summary>
        Task<ActiveTenantsGlobalStats> GetActiveTenantsGlobalStats(int[] assetIds, int? brokerId, int status, decimal? priceFrom, decimal? priceTo, DateTime? expFrom, DateTime? expTo, DateTime? startsFrom, DateTime? startsTo, string name, int[] towers, int[] officeTypes, int[] industries, string[] cities, int[] markets);
    }
}
