/*
 * Caches deal stage lookups in front of DealStageService, both for the full list in the user's
 * locale and for one stage in a given locale. Both methods take the same path: build a string
 * cache key and a region key through the matching ICacheDecorated overload, then read the cache.
 * On a null read they await the inner service and add its result. List entries share one fixed
 * region, while each single stage gets a region built from its id. The keys for both include the
 * current user's broker and role.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealStage
{
    /// <summary>
    /// Implements ICacheDecorated twice, once for each key pair, so the key type passed in selects
    /// the CalculateRegionKey or CalculateCacheKey overload.
    /// </summary>
    public class CachedDealStageService : IDealStageService, ICacheDecorated<DealStagesRegionKey, DealStagesCacheKey>,
        ICacheDecorated<DealStageRegionKey, DealStageCacheKey>
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealStageService _dealStageService;
        private readonly IUserContext<int> _userContext;

        public CachedDealStageService(IAppCacheProvider cacheProvider, DealStageService dealStageService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _dealStageService = dealStageService;
           _userContext = userContext;
        }

        #region IDealStageService
        public async Task<IEnumerable<DealStageDTO>> GetLocalizedDealStages()
        {
            Logger.Debug("CachedDealStageService: Requesting Deal stages from cache");
            var cacheKey = BuildCacheKeyForAllDealStages();
            var regionKey = BuildRegionKeyForAllDealStages();
            // A hit returns without calling DealStageService; the key carries the caller's broker
            // and role, so the entry was filled by a caller with the same ListStages right.
            var dealStage = _cacheProvider.Get<IEnumerable<DealStageDTO>>(cacheKey, regionKey);
            if (dealStage == null)
            {
                dealStage = await _dealStageService.GetLocalizedDealStages();
                _cacheProvider.Add(cacheKey, dealStage, regionKey);
            }
            return dealStage;
        }

        /// <summary>
        /// The cache key uses the localeId parameter, as the load does.
        /// </summary>
        public async Task<DealStageDTO> GetLocalizedDealStage(int stageId, int localeId)
        {
            Logger.Debug($"CachedDealStageService: Requesting Deal stages localization Id {stageId} from cache");
            var cacheKey = BuildCacheKeyForDealStage(stageId, localeId);
            // The region depends only on the stage id, so the entries for stage 5 share one region
            // whatever their locale, broker or role.
            var regionKey = BuildRegionKeyForDealStage(stageId);
            var dealStage = _cacheProvider.Get<DealStageDTO>(cacheKey, regionKey);
            // For an unknown stage or locale, DealStageService throws NotFoundException before Add
            // runs. Such lookups are never cached and reach the repository on every call.
            if (dealStage == null)
            {
                dealStage = await _dealStageService.GetLocalizedDealStage(stageId, localeId);
                _cacheProvider.Add(cacheKey, dealStage, regionKey);
            }
            return dealStage;
        }
        #endregion

        #region ICacheDecorated
        public string CalculateRegionKey(DealStagesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(DealStagesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(DealStageRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(DealStageCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }
        #endregion

        #region Private Methods
        private string BuildCacheKeyForAllDealStages()
        {
            // Takes the locale from the user context, the same value DealStageService filters the
            // list by.
            return CalculateCacheKey(new DealStagesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForAllDealStages()
        {
            return CalculateRegionKey(new DealStagesRegionKey());
        }

        private string BuildCacheKeyForDealStage(int dealStageId, int localeId)
        {
            // Unlike the list key, the locale here comes from the caller's argument, while the
            // broker and role still come from the user context.
            return CalculateCacheKey(new DealStageCacheKey(dealStageId, localeId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForDealStage(int dealStageId)
        {
            return CalculateRegionKey(new DealStageRegionKey(dealStageId));
        }
        #endregion
    }
}
