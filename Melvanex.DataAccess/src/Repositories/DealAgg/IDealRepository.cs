/*
 * Extends the generic deal repository with the deal list searches and the lookups behind the
 * viewing-stage figures, each taking a nullable broker id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Deals, with the deal searches.
    /// </summary>
    public interface IDealRepository : IRepository<Deal>
    {
        /// <summary>
        /// Differs from the next overload from the third parameter on, int[] spaceTypes against
        /// int? dealTypeId, and takes isDead without a default.
        /// </summary>
        Task<IEnumerable<Deal>> FindByCriteria(int? brokerId, int[] stages, int[] spaceTypes, int[] industries, int? areaFrom, int? areaTo, int[] assetIds, string[] cities, int[] markets, int[] leadUsers, int[] dealTypes, string sortBy, int sortDirection, int pageNumber, int pageSize, int localeId, bool isDead);

        /// <summary>
        /// onlyArchived defaults to false, so callers may omit it.
        /// </summary>
        Task<IEnumerable<Deal>> FindByCriteria(int? brokerId, int[] dealStateIds, int? dealTypeId, string[] cities, int? marketId, int? subMarketId, int[] assetIds, string[] dealNames, int[] tenantIds, bool? allStates, int[] dealIds, string sortBy, int sortDirection, int pageNumber, int pageSize, int localeId, bool onlyArchived = false);

        Task<IEnumerable<DealSpaceType>> GetSpaceTypesByDealIds(int[] dealIds);

        Task<IEnumerable<Deal>> GetDealsInViewingStageStats(int[] marketIds, string[] cities, int[] assetIds, int? brokerId);

        Task<IEnumerable<DealsViewingStatsAssetObjectItem>> GetAssetObjectsWithinDeals(int? brokerId, int[] dealIds);

        Task<IEnumerable<User>> GetDealLeadUsers(int? brokerId);

        Task<IEnumerable<int>> GetDealIdsBySpaceId(int? brokerId, int assetId, int spaceId);
    }
}
