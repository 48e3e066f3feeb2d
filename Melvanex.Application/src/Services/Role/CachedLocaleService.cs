/*
 * Puts a read-through cache in front of LocaleService. GetLocalesAsync looks up the locale list
 * under a key built from the user's locale and a fixed region key. On a miss it calls the wrapped
 * service and stores the result under the same keys. The ICacheDecorated methods turn the key
 * objects into the strings the cache provider uses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.LocaleAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Application.Services.Locale;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Role
{
    public class CachedLocaleService : ILocaleService, ICacheDecorated<LocalesRegionKey, LocalesCacheKey>
    {
        private readonly IAppCacheProvider _cacheProvider;
        /// <summary>
        /// Held as the concrete class rather than the interface, so this decorator calls the
        /// uncached service directly.
        /// </summary>
        private readonly LocaleService _localeService;
        private readonly IUserContext<int> _userContext;

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedLocaleService(IAppCacheProvider cacheProvider, LocaleService localeService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _localeService = localeService;
            _userContext = userContext;
        }

        public async Task<IEnumerable<LocaleDTO>> GetLocalesAsync()
        {
            Logger.Debug("CachedLocaleService: Requesting locales from cache");

            var cacheKey = BuildCacheKeyForAllLocales();
            var regionKey = BuildRegionKeyForAllLocales();

            // A null from the cache counts as a miss.
            var locales = _cacheProvider.Get<IEnumerable<LocaleDTO>>(cacheKey, regionKey);
            if (locales == null)
            {
                locales = await _localeService.GetLocalesAsync();
                _cacheProvider.Add(cacheKey, locales, regionKey);
            }

            return locales;
        }

        public string CalculateRegionKey(LocalesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(LocalesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKeyForAllLocales()
        {
            // Broker and role are passed as null, so the key changes only with the locale. Users
            // who share a locale read the same cached list.
            return CalculateCacheKey(new LocalesCacheKey(_userContext.LocaleId, default(int?), default(int?)));
        }

        private string BuildRegionKeyForAllLocales()
        {
            return CalculateRegionKey(new LocalesRegionKey());
        }

    }
}
