/*
 * Wraps the uncached stacking plan service in a read-through cache. Each lookup builds an entry
 * key from the asset object id, asset id and the current user's broker id and role, plus a region
 * key from the asset id alone. On a miss it calls the inner service and stores the result under
 * both keys, so later calls with the same ids and user context are answered from the cache.
 */
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.StackingPlanAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;

namespace Melvanex.Application.Services.StackingPlan
{
    public class CachedStackingPlanService : IStackingPlanService, ICacheDecorated<AssetRegionKey, StackingPlanCacheKey>
    {
        /// <summary>
        /// Typed as the concrete service, so a cache miss always reaches the uncached
        /// implementation.
        /// </summary>
        private readonly StackingPlanService _stackingPlanService;
        private readonly IAppCacheProvider _appCacheProvider;
        private readonly IUserContext<int> _userContext;

        public CachedStackingPlanService(StackingPlanService stackingPlanService, IAppCacheProvider appCacheProvider, IUserContext<int> userContext)
        {
            _stackingPlanService = stackingPlanService;
            _appCacheProvider = appCacheProvider;
            _userContext = userContext;
        }

        /// <summary>
        /// Returns the key object's own string unchanged; CalculateCacheKey below does the same for
        /// entry keys.
        /// </summary>
        public string CalculateRegionKey(AssetRegionKey regionKey) => regionKey.RegionKey;

        public string CalculateCacheKey(StackingPlanCacheKey cacheKey) => cacheKey.CacheKey;

        public async Task<StackingPlanDTO> GetStackingPlanAsync(int assetId, int assetObjectId)
        {
            // Object id comes first here, matching the StackingPlanCacheKey constructor order.
            var cacheKey = BuildCacheKey(assetObjectId, assetId);
            var regionKey = BuildRegionKey(assetId);

            var stackingPlan = (StackingPlanDTO)_appCacheProvider.Get(cacheKey, regionKey);

            // A null from the cache counts as a miss.
            if (stackingPlan == null)
            {
                stackingPlan = await _stackingPlanService.GetStackingPlanAsync(assetId, assetObjectId);

                _appCacheProvider.Add(cacheKey, stackingPlan, regionKey);
            }

            return stackingPlan;
        }

        private string BuildCacheKey(int assetObjectId, int assetId)
        {
            // Broker id and role are passed into the key, so users whose context differs build
            // different keys for the same asset object.
            return new StackingPlanCacheKey(assetObjectId, assetId, _userContext.BrokerId, _userContext.Role).CacheKey;
        }

        private static string BuildRegionKey(int assetId)
        {
            return new AssetRegionKey(assetId).RegionKey;
        }
    }
}
