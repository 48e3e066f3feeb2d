/*
 * Serves rollover statistics from the application cache and falls back to RolloverService on a
 * miss, storing whatever it returns under the same keys. The entry key is built from the three
 * filter arrays together with the current user's broker id and role, and every entry goes into the
 * single region named by a new AssetsRegionKey. On a hit the inner service is not called, so its
 * permission check and both repository queries are skipped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RolloverAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;

namespace Melvanex.Application.Services.Rollover {
    public class CachedRolloverService : IRolloverService,
        ICacheDecorated<AssetsRegionKey, RolloverCacheKey>,
        ICacheDecorated<AssetRegionKey, RolloverCacheKey> {

        private readonly RolloverService _rolloverService;
        private readonly IUserContext<int> _userContext;
        private readonly IAppCacheProvider _appCacheProvider;

        public CachedRolloverService(RolloverService rolloverService, 
            IUserContext<int> userContext, 
            IAppCacheProvider appCacheProvider) {
            _rolloverService = rolloverService;
            _userContext = userContext;
            _appCacheProvider = appCacheProvider;
        }

        public async Task<IEnumerable<RolloverDTO>> CalculateAsync(int[] assetIds, string[] cities, int[] marketIds) {
            var cacheKey = BuildCacheKey(assetIds, cities, marketIds);
            var regionKey = BuildRegionKey();

            // A null from the cache is treated as a miss; the stored object is cast back to the
            // sequence type that Add below put there.
            var result = (IEnumerable<RolloverDTO>) _appCacheProvider.Get(cacheKey, regionKey);
            if (result == null) {
                result = await _rolloverService.CalculateAsync(assetIds, cities, marketIds);
                _appCacheProvider.Add(cacheKey, result, regionKey);
            }
            return result;
        }

        /// <summary>
        /// Both region overloads just return the key object's own RegionKey string; CalculateAsync
        /// itself only ever builds an AssetsRegionKey.
        /// </summary>
        public string CalculateRegionKey(AssetsRegionKey regionKey) {
            return regionKey.RegionKey;
        }

        public string CalculateRegionKey(AssetRegionKey regionKey) {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(RolloverCacheKey cacheKey) {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKey(int[] assetIds, string[] cities, int[] marketIds) {
            // Array order is part of the key, so asset ids [3,7] and [7,3] make two separate
            // entries even though they hold the same data.
            return new RolloverCacheKey(assetIds, cities, marketIds, _userContext.BrokerId, _userContext.Role).CacheKey;
        }

        private static string BuildRegionKey() {
            return new AssetsRegionKey().RegionKey;
        }
    }
}
