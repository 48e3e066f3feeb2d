/*
 * Caches the localized renewal strategy list in front of RenewalStrategyService, under the same
 * IRenewalStrategyService contract. A read looks up a key built from the caller's locale, broker
 * and role in one shared region. Only on a miss does it call the wrapped service and store that
 * list. Nothing here removes or refreshes entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.RenewalStrategy
{
    public class CachedRenewalStrategyService : IRenewalStrategyService,
        ICacheDecorated<RenewalStrategiesRegionKey, RenewalStrategiesCacheKey>
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;

        private readonly IUserContext<int> _userContext;
        /// <summary>
        /// The concrete service is injected and called only on a cache miss.
        /// </summary>
        private readonly RenewalStrategyService _renewalStrategyService;

        public CachedRenewalStrategyService(
            RenewalStrategyService renewalStrategyService, 
            IAppCacheProvider cacheProvider,
            IUserContext<int> userContext)
        {
            _renewalStrategyService = renewalStrategyService;
            _cacheProvider = cacheProvider;
            _userContext = userContext;
        }

        public async Task<IEnumerable<RenewalStrategyDTO>> GetLocalizedRenewalStrategies()
        {
            Logger.Debug("CachedRenewalStrategyService: Requesting Renewal strategies types from cache");

            var cacheKey = BuildCacheKeyForAllRenewalStrategies();
            var regionKey = BuildRegionKeyForAllRenewalStrategies();
            // A null result is treated as a miss.
            var res = _cacheProvider.Get<IEnumerable<RenewalStrategyDTO>>(cacheKey, regionKey);

            if (res == null)
            {
                // The wrapped service checks the ListRenewalStrategies permission; a cached list
                // was filled by a caller of the same broker and role.
                res = await _renewalStrategyService.GetLocalizedRenewalStrategies();
                // If the wrapped service returns an empty but non-null list, that list is stored
                // and counts as a hit on later calls.
                _cacheProvider.Add(cacheKey, res, regionKey);
            }

            return res;
        }

        #region ICacheDecorated

        /// <summary>
        /// Both Calculate methods return the text the key objects build; the private Build helpers
        /// route through them.
        /// </summary>
        public string CalculateRegionKey(RenewalStrategiesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(RenewalStrategiesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKeyForAllRenewalStrategies()
        {
            // The key varies by locale, broker and role; for locale 3 the prefix is
            // "renewalstrategies_locale_3".
            return CalculateCacheKey(new RenewalStrategiesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForAllRenewalStrategies()
        {
            // No arguments, so all locales, brokers and roles share one region and are told apart
            // only by the cache key.
            return CalculateRegionKey(new RenewalStrategiesRegionKey());
        }
        #endregion
    }

    /// <summary>
    /// Cache key whose prefix holds the locale; broker and role are passed on to CacheKeyBase.
    /// </summary>
    public class RenewalStrategiesCacheKey : CacheKeyBase
    {
        #region Ctor

        /// <summary>
        /// The locale is a plain int, so every key carries a locale number.
        /// </summary>
        public RenewalStrategiesCacheKey(int userLocaleId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _userLocaleId = userLocaleId;
        }
        #endregion

        #region Prefix

        private readonly int _userLocaleId;

        protected override string Prefix => $"renewalstrategies_locale_{_userLocaleId}";

        #endregion
    }
}
