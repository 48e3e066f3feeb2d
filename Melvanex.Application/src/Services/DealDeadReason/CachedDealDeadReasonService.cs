/*
 * Serves the localized list of reasons a deal can be marked dead, with a cache in front of
 * DealDeadReasonService. Each call builds a string cache key from the current user's locale,
 * broker and role, and a fixed region key. It reads the cache, and on a miss it awaits the inner
 * service and stores the result before returning it. The two ICacheDecorated methods only turn the
 * key objects into strings.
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

namespace Melvanex.Application.Services.DealDeadReason
{
    /// <summary>
    /// Depends on the concrete DealDeadReasonService rather than the interface, so a miss always
    /// reaches that class and never another decorator.
    /// </summary>
    public class CachedDealDeadReasonService : IDealDeadReasonService, ICacheDecorated<DealDeadReasonsRegionKey, DealDeadReasonsCacheKey>
    {
        /// <summary>
        /// Static, so every instance of this decorator writes through one shared logger.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealDeadReasonService _dealDeadReasonService;
        private readonly IUserContext<int> _userContext;

        public CachedDealDeadReasonService(IAppCacheProvider cacheProvider, DealDeadReasonService dealDeadReasonService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _dealDeadReasonService = dealDeadReasonService;
           _userContext = userContext;
        }

        #region IDealDeadReasonService
        public async Task<IEnumerable<DealDeadStageReasonDTO>> GetLocalizedDealDeadStageReasons()
        {
            Logger.Debug("CachedDealDeadReasonService: Requesting deal dead stage reasons from cache");
            var cacheKey = BuildCacheKeyForAllDealDeadReasons();
            var regionKey = BuildRegionKeyForAllDealDeadReasons();
            // The ListDeadReasons check runs when the cache is filled; the key carries the caller's
            // broker and role, so a hit was filled by a caller with the same right.
            var dealReasons = _cacheProvider.Get<IEnumerable<DealDeadStageReasonDTO>>(cacheKey, regionKey);
            // A null read counts as a miss. If the inner service throws, Add is never reached and
            // the exception goes to the caller, so the next call tries the load again.
            if (dealReasons == null)
            {
                dealReasons = await _dealDeadReasonService.GetLocalizedDealDeadStageReasons();
                _cacheProvider.Add(cacheKey, dealReasons, regionKey);
            }
            return dealReasons;
        }
        #endregion



        #region ICacheDecorated
        public string CalculateRegionKey(DealDeadReasonsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(DealDeadReasonsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }
        #endregion

        #region Private Methods
        private string BuildCacheKeyForAllDealDeadReasons()
        {
            // Only users of one locale, broker and role share this entry.
            return CalculateCacheKey(new DealDeadReasonsCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForAllDealDeadReasons()
        {
            // Every caller gets the same region, so all locale, broker and role variants of this
            // list sit together in one region.
            return CalculateRegionKey(new DealDeadReasonsRegionKey());
        }
        #endregion
    }
}
