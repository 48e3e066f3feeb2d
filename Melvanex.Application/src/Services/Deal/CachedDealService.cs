/*
 * Wraps the concrete DealService behind the IDealService contract and adds a read-through cache to
 * a subset of read calls. Writes, uploads, activity and stage stats, and non-empty searches go
 * straight to the inner service. Each cached read builds a key object from its arguments plus the
 * current user's BrokerId and Role. It turns that object into a string through a CalculateCacheKey
 * overload and looks it up in the single deals region. On a miss it awaits the inner service and
 * adds the result under the same key and region.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Deal
{
    public class CachedDealService : IDealService
    {
        /// <summary>
        /// One logger shared by every instance, written to only on entry to the cached reads.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealService _dealService;

        /// <summary>
        /// BrokerId and Role are read from this context each time a key is built, not captured in
        /// the constructor.
        /// </summary>
        private readonly IUserContext<int> _userContext;

        public CachedDealService(IAppCacheProvider cacheProvider, DealService dealService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _dealService = dealService;
            _userContext = userContext;
        }


        /// <summary>
        /// Pass-through: like every member here without a cache lookup, it awaits the inner service
        /// and uses neither the cache nor the logger.
        /// </summary>
        public async Task AddContact(int dealId, int representativeId)
        {
            await _dealService.AddContact(dealId, representativeId);
        }

        public async Task<DealHistoryDTO> BuildHistoryRecord(MultiChange change, int localeId)
        {
            return await _dealService.BuildHistoryRecord(change, localeId);
        }

        public async Task<DealDTO> CreateAsync(CreateDealRequest request)
        {
            return await _dealService.CreateAsync(request);
        }

        public async Task DeleteAsync(int id)
        {
            await _dealService.DeleteAsync(id);
        }

        public async Task DeleteOption(int id, int dealId)
        {
            await _dealService.DeleteOption(id, dealId);
        }

        /// <summary>
        /// Synchronous pass-through with no caching.
        /// </summary>
        public void FillDealsStages(Domain.Aggregates.DealAgg.Deal deal, DealStages originalDealStage)
        {
            _dealService.FillDealsStages(deal, originalDealStage);
        }


        /// <summary>
        /// Only criteria that report IsEmptyFilter use the cache, and their keys vary only by first
        /// asset, stage list, dead flag and user context; any other criteria reach the inner
        /// service on every call.
        /// </summary>
        public async Task<DealSearchResponse> FindByCriteria(DealSearchCriteriaDTO criteria)
        {
            if (criteria.IsEmptyFilter)
            {
                Logger.Debug("CachedDealService: Searching deals by empty criteria");
                // Stages become their integer enum values in the order given, and a null list
                // becomes an empty array so the key can still be joined; stages with values 1 and
                // 3 give the key segment 1-3, and null gives an empty segment.
                var stages = criteria.Stages != null
                    ? criteria.Stages.Select(s => (int) s).ToArray()
                    : new int[] {};
                // Only the first entry of AssetIds enters the key; a null or empty list gives a
                // null asset id.
                var assetId = criteria.AssetIds != null && criteria.AssetIds.Any()
                    ? criteria.AssetIds.First()
                    : (int?) null;
                var cacheKey = BuildCacheKeyForDeals(assetId, stages,
                    criteria.IsDead);
                var regionKey = BuildRegionKeyForDeals();

                // A null from the cache counts as a miss. The inner service is then awaited with
                // the full criteria, and its result is stored under the same key and region before
                // it is returned.
                var result = _cacheProvider.Get<DealSearchResponse>(cacheKey, regionKey);
                if (result == null)
                {
                    result = await _dealService.FindByCriteria(criteria);
                    _cacheProvider.Add(cacheKey, result, regionKey);
                }

                return result;
            }
            else
            {
                return await _dealService.FindByCriteria(criteria);
            }
        }

        public async Task<IEnumerable<DealActivitiesStatsItemDTO>> GetActivityStats()
        {
            return await _dealService.GetActivityStats();
        }

        public async Task<IEnumerable<UserDTO>> GetDealLeadUsers()
        {
            Logger.Debug("CachedDealService: Get Deal lead users");

            // The key object receives no values other than the user's BrokerId and Role.
            var cacheKey = BuildCacheKeyForDealLeadUsers();
            var regionKey = BuildRegionKeyForDeals();

            var result = _cacheProvider.Get<IEnumerable<UserDTO>>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetDealLeadUsers();
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        /// <summary>
        /// Not cached, and its parameter order (assets, markets, cities) differs from
        /// GetDealsViewingStats (markets, cities, assets), so take care when passing the same
        /// filters to both.
        /// </summary>
        public async Task<DealsStagesStatsDTO> GetDealStagesStats(int[] assetIds, int[] marketIds, string[] cities)
        {
            return await _dealService.GetDealStagesStats(assetIds,marketIds,cities);
        }

        public async Task<DealsViewingStatsDTO> GetDealsViewingStats(int[] marketIds, string[] cities, int[] assetIds)
        {
            Logger.Debug("CachedDealService: Get Deals Viewing stats");

            // The key joins each array in its given order, so market ids [1,2] and [2,1] are
            // cached as separate entries.
            var cacheKey = BuildCacheKeyForDealViewingStats(marketIds, cities, assetIds);
            var regionKey = BuildRegionKeyForDeals();

            var result = _cacheProvider.Get<DealsViewingStatsDTO>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetDealsViewingStats(marketIds, cities, assetIds);
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        public async Task<DocumentFile> GetDocument(int dealId, int attachmentId)
        {
            return await _dealService.GetDocument(dealId, attachmentId);
        }

        public async Task<DealFullDTO> GetFullAsync(int id)
        {
            Logger.Debug($"CachedDealService: Get Full Deal by id {id}");
            // For id 42 the key object's prefix is deal_full_id42; BrokerId and Role are handed to
            // the key's base class alongside it.
            var cacheKey = BuildCacheKeyForFullDeal(id);
            var regionKey = BuildRegionKeyForDeals();
            var result = _cacheProvider.Get<DealFullDTO>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetFullAsync(id);
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        public async Task<IEnumerable<DealHistoryDTO>> GetHistoryAsync(int dealId)
        {
            Logger.Debug($"CachedDealService: Get Deal history async by id {dealId}");

            // Same read-through flow as GetFullAsync, keyed on the deal id with the prefix
            // deal_history_dealId_ followed by the id.
            var cacheKey = BuildCacheKeyForDealHistory(dealId);
            var regionKey = BuildRegionKeyForDeals();

            var result = _cacheProvider.Get<IEnumerable<DealHistoryDTO>>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetHistoryAsync(dealId);
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        public async Task<IEnumerable<RecentDealItemDTO>> GetRecentDeals()
        {
            Logger.Debug("CachedDealService: Get recent Deals");

            // Takes no arguments, so the key object receives only the user's BrokerId and Role.
            var cacheKey = BuildCacheKeyForRecentDeals();
            var regionKey = BuildRegionKeyForDeals();
            var result = _cacheProvider.Get<IEnumerable<RecentDealItemDTO>>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetRecentDeals();
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        public async Task<IEnumerable<DealSearchItemDTO>> GetTopDeals(IList<DealStages> dealStages)
        {
            Logger.Debug("CachedDealService: Get top Deals");

            // A null stage list is accepted: the key builder turns it into an empty array, while
            // the inner service still receives the original null.
            var cacheKey = BuildCacheKeyForTopDeals(dealStages);
            var regionKey = BuildRegionKeyForDeals();
            var result = _cacheProvider.Get<IEnumerable<DealSearchItemDTO>>(cacheKey, regionKey);
            if (result == null)
            {
                result = await _dealService.GetTopDeals(dealStages);
                _cacheProvider.Add(cacheKey, result, regionKey);
            }

            return result;
        }

        /// <summary>
        /// Pass-through with no cache access.
        /// </summary>
        public async Task<DealDeadStageInformationDTO> MakeDeadDeal(int dealId, DealDeadStageRequest request)
        {
            return await _dealService.MakeDeadDeal(dealId, request);
        }

        public async Task RemoveContact(int dealId, int representativeId)
        {
            await _dealService.RemoveContact(dealId, representativeId);
        }

        public async Task SetStage(int dealId, int stageId)
        {
            await _dealService.SetStage(dealId, stageId);
        }

        public async Task<DealFullDTO> UpdateAsync(UpdateDealDetailsRequest request)
        {
            return await _dealService.UpdateAsync(request);
        }

        public async Task<IEnumerable<DealOptionDTO>> UpdateOptions(int dealId, IEnumerable<DealOptionDTO> options)
        {
            return await _dealService.UpdateOptions(dealId, options);
        }

        public async Task<DealAttachmentDTO> UploadDocument(int dealId, int documentTypeId,
            DocumentFile attachmentFile)
        {
            return await _dealService.UploadDocument(dealId, documentTypeId, attachmentFile);
        }


        /// <summary>
        /// Each builder below wraps its arguments, together with the current BrokerId and Role, in
        /// a dedicated key type. It then reads that key's CacheKey through the matching overload.
        /// </summary>
        private string BuildCacheKeyForDeals(int? assetId, int[] stages, bool isDead)
        {
            // DealsCacheKey is the only key type here that also writes the broker id into its own
            // prefix, in addition to passing it to the base.
            var cacheKey = new DealsCacheKey(assetId, stages, isDead, _userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForDealViewingStats(int[] marketIds, string[] cities, int[] assetIds)
        {
            var cacheKey = new DealsViewingStatsCacheKey(marketIds, cities, assetIds, _userContext.BrokerId,
                _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForFullDeal(int id)
        {
            var cacheKey = new FullDealCacheKey(id, _userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForDealHistory(int dealId)
        {
            var cacheKey = new DealHistoryCacheKey(dealId, _userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForRecentDeals()
        {
            var cacheKey = new RecentDealsCacheKey(_userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForTopDeals(IList<DealStages> stages)
        {
            // Mirrors the stage conversion in FindByCriteria: enum values become ints in list
            // order and null becomes an empty array, so stages 2 and 5 yield the segment 2-5.
            var intStages = stages == null ? new int[] { } : stages.Select(s => (int) s).ToArray();
            var cacheKey = new TopDealsCacheKey(intStages, _userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        private string BuildCacheKeyForDealLeadUsers()
        {
            var cacheKey = new DealLeadUsersCacheKey(_userContext.BrokerId, _userContext.Role);
            return CalculateCacheKey(cacheKey);
        }

        /// <summary>
        /// One overload per key type, each returning that object's CacheKey property; the builders'
        /// static key types choose the overload at compile time.
        /// </summary>
        public string CalculateCacheKey(DealsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(DealsViewingStatsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(FullDealCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(DealHistoryCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(RecentDealsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(TopDealsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(DealLeadUsersCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        /// <summary>
        /// Every cached read in this class uses this one region, built on each call from a
        /// parameterless DealsRegionKey.
        /// </summary>
        private string BuildRegionKeyForDeals()
        {
            var regionKey = new DealsRegionKey();
            return CalculateRegionKey(regionKey);
        }

        public string CalculateRegionKey(DealsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }
    }
}
