/*
 * Puts a cache in front of IndustryService's list of industries localized for the current user. A
 * call builds a cache key and a fixed region key, then reads the cache. On a null read it awaits
 * the inner service and adds the result. Unlike the deal caches, the key passes null for broker
 * and role, so all users with the same locale share one entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.IndustryAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Industry
{
    public class CachedIndustryService : IIndustryService, ICacheDecorated<IndustriesRegionKey, IndustriesCacheKey>
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly IndustryService _industryService;
        private readonly IUserContext<int> _userContext;

        public CachedIndustryService(IAppCacheProvider cacheProvider, IndustryService industryService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _industryService = industryService;
           _userContext = userContext;
        }

        #region IIndustryService
        public async Task<IEnumerable<IndustryDTO>> GetIndustryLocalizations()
        {
            Logger.Debug("CachedIndustryService: Requesting industries from cache");
            var cacheKey = BuildCacheKeyForAllIndustries();
            var regionKey = BuildRegionKeyForAllIndustries();
            var industries = _cacheProvider.Get<IEnumerable<IndustryDTO>>(cacheKey, regionKey);
            // A null read means a miss. An exception from the load propagates and nothing is
            // stored.
            if (industries == null)
            {
                industries = await _industryService.GetIndustryLocalizations();
                _cacheProvider.Add(cacheKey, industries, regionKey);
            }
            return industries;
        }
        #endregion


        #region ICacheDecorated
        public string CalculateCacheKey(IndustriesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(IndustriesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }
        #endregion

        #region Private Methods
        private string BuildCacheKeyForAllIndustries()
        {
            // With broker and role set to null, the locale is the only user value in the key.
            // IndustryService makes no permission check, so the entry does not depend on who
            // filled it.
            return CalculateCacheKey(new IndustriesCacheKey(_userContext.LocaleId, null, null));
        }

        private string BuildRegionKeyForAllIndustries()
        {
            return CalculateRegionKey(new IndustriesRegionKey());
        }
        #endregion
    }
}
