using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealType
{
    /// <summary>
    /// Caching decorator over DealTypeService, keyed by the user's locale, broker and role.
    /// </summary>
    public class CachedDealTypeService : IDealTypeService, ICacheDecorated<DealTypesRegionKey, DealTypesCacheKey>
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealTypeService _dealTypeService;
        private readonly IUserContext<int> _userContext;

        public CachedDealTypeService(IAppCacheProvider cacheProvider, DealTypeService dealTypeService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _dealTypeService = dealTypeService;
           _userContext = userContext;
        }

        #region IDealTypeService
        public async Task<IEnumerable<DealTypeDTO>> GetLocalizedDealTypes()
        {
            Logger.Debug("CachedDealTypeService: Requesting Deal types from cache");
            var cacheKey = BuildCacheKeyForAllDealTypes();
            var regionKey = BuildRegionKeyForAllDealTypes();
            // Because the lookup comes first, a cache hit skips the permission check in
            // DealTypeService; the entry was filled by a caller of the same broker and role.
            var dealTypes = _cacheProvider.Get<IEnumerable<DealTypeDTO>>(cacheKey, regionKey);
            // A null result is treated as a miss. Any non-null list, even an empty one, stays
            // cached.
            if (dealTypes == null)
            {
                dealTypes = await _dealTypeService.GetLocalizedDealTypes();
                _cacheProvider.Add(cacheKey, dealTypes, regionKey);
            }
            return dealTypes;
        }
        #endregion

        #region ICacheDecorated
        public string CalculateRegionKey(DealTypesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(DealTypesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }
        #endregion

        #region Private Methods
        private string BuildCacheKeyForAllDealTypes()
        {
            // Only users of one locale, broker and role share the entry.
            return CalculateCacheKey(new DealTypesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForAllDealTypes()
        {
            return CalculateRegionKey(new DealTypesRegionKey());
        }
        #endregion
    }
}
