/*
 * Wraps AssetObjectService so that reads are served from the application cache and writes refresh
 * it. Each read builds a cache key from the request plus the current user context's broker id and
 * role, together with a region key, then asks the cache provider. When the cache returns null, the
 * read calls the inner service and adds its result. Entries about one asset share that asset's
 * region, while the cross-asset list sits in a separate region built from AssetsRegionKey. Create
 * and update write the returned DTO back under the single-object key; delete and the market search
 * go straight to the inner service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.AssetObject
{
    public class CachedAssetObjectService : IAssetObjectService,
                                            ICacheDecorated<AssetRegionKey, AssetObjectCacheKey>,
                                            ICacheDecorated<AssetRegionKey, AssetObjectFullCacheKey>,
                                            ICacheDecorated<AssetRegionKey, AssetObjectsCacheKey>
    {
        /// <summary>
        /// Every cache call in this class passes a region key beside the cache key.
        /// </summary>
        private readonly IAppCacheProvider _cacheProvider;
        /// <summary>
        /// Concrete service that does the real work; it is held by its class type rather than
        /// through IAssetObjectService.
        /// </summary>
        private readonly AssetObjectService _assetObjectService;
        /// <summary>
        /// Read each time a key is built, so keys reflect the broker id and role of the current
        /// user at call time.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedAssetObjectService(IAppCacheProvider cacheProvider, AssetObjectService assetObjectService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _assetObjectService = assetObjectService;
            _userContext = userContext;
        }

        public async Task<AssetObjectDTO> CreateAssetObjectAsync(int assetId, CreateAssetObjectRequest request)
        {
            Logger.Debug($"CachedAssetObjectService: Creating new asset object {request} for asset {assetId}");

            var dto = await _assetObjectService.CreateAssetObjectAsync(assetId, request);

            Logger.Debug($"CachedAssetObjectService: Storing newly created asset object {dto.Id} to cache");

            // Only the plain single-object entry is written; the full-object entry and the asset's
            // list entries are left as they are. Add takes the value before the region, unlike
            // AddOrUpdate.
            _cacheProvider.Add(BuildCacheKeyForAssetObject(dto.Id), dto, BuildRegionKeyForAsset(assetId));
            return dto;
        }

        public async Task<AssetObjectDTO> UpdateAssetObjectAsync(int id, int assetId, UpdateAssetObjectRequest request)
        {
            Logger.Debug($"CachedAssetObjectService: Updating async asset object {request} Id {id} for asset Id {assetId}");

            var dto = await _assetObjectService.UpdateAssetObjectAsync(id, assetId, request);

            Logger.Debug($"CachedAssetObjectService: Saving updated asset object {dto.Id} to cache");

            // The update function ignores the value already cached and returns the new DTO, so an
            // existing entry is replaced and a missing one is added. In this call the region comes
            // before the value.
            _cacheProvider.AddOrUpdate(BuildCacheKeyForAssetObject(dto.Id), BuildRegionKeyForAsset(assetId), dto, obj => dto);
            return dto;
        }

        public async Task<IEnumerable<AssetObjectDTO>> UpdateAssetObjectsForAssetAsync(int assetId, IEnumerable<AssetObjectDTO> assetObjectDTOs)
        {
            Logger.Debug($"CachedAssetObjectService: Updating async asset objects for asset Id {assetId}");

            var dtos = await _assetObjectService.UpdateAssetObjectsForAssetAsync(assetId, assetObjectDTOs);

            Logger.Debug($"CachedAssetObjectService: Saving updated asset objects to cache");

            // Each returned DTO is stored under its own single-object key in the given asset's
            // region; no list entry for the asset is written.
            foreach (var dto in dtos)
            {
                _cacheProvider.AddOrUpdate(BuildCacheKeyForAssetObject(dto.Id), BuildRegionKeyForAsset(assetId), dto, obj => dto);
            }
            return dtos;
        }

        public async Task DeleteAssetObject(int id, int assetId)
        {
            Logger.Debug($"CachedAssetObjectService: Deleting asset object {id}");

            // No cache entry is removed here; the service's AssetChangedEvent clears the asset
            // region that holds the object's entries.
            await _assetObjectService.DeleteAssetObject(id, assetId);
        }

        public async Task<AssetObjectDTO> GetAssetObjectByIdAsync(int id, int assetId)
        {
            Logger.Debug($"CachedAssetObjectService: Requesting asset object {id} for asset {assetId} from cache");

            var cacheKey = BuildCacheKeyForAssetObject(id);
            var regionKey = BuildRegionKeyForAsset(assetId);

            var assetObject = _cacheProvider.Get<AssetObjectDTO>(cacheKey, regionKey);

            // A null from the cache counts as a miss: the inner service is called and its result
            // added under the same key and region, so a later call with the same user context can
            // be served from the cache.
            if (assetObject == null)
            {
                assetObject = await _assetObjectService.GetAssetObjectByIdAsync(id, assetId);
                _cacheProvider.Add(cacheKey, assetObject, regionKey);
            }
            return assetObject;
        }

        public async Task<FullAssetObjectDTO> GetFullAssetObjectByIdAsync(int id, int assetId)
        {
            Logger.Debug($"CachedAssetObjectService: Requesting full asset object {id} for asset {assetId} from cache");

            // Uses a different key type from GetAssetObjectByIdAsync, so the plain and full DTOs
            // for the same id are cached as separate entries.
            var cacheKey = BuildCacheKeyForFullAssetObject(id);
            var regionKey = BuildRegionKeyForAsset(assetId);

            var assetObject = _cacheProvider.Get<FullAssetObjectDTO>(cacheKey, regionKey);

            if (assetObject == null)
            {
                assetObject = await _assetObjectService.GetFullAssetObjectByIdAsync(id, assetId);
                _cacheProvider.Add(cacheKey, assetObject, regionKey);
            }
            return assetObject;
        }

        public async Task<IEnumerable<AssetObjectDTO>> GetAssetObjectsForAssetAsync(int assetId, bool includeHiddenObjects = false)
        {
            Logger.Debug($"CachedAssetObjectService: Requesting asset objects for asset {assetId} from cache");

            // The hidden flag is part of the key, so for asset 7 the prefixes are
            // assetobjects_asset_7_hidden_True and assetobjects_asset_7_hidden_False, two separate
            // entries.
            var cacheKey = BuildCacheKeyForAllAssetObjects(assetId, includeHiddenObjects);
            var regionKey = BuildRegionKeyForAsset(assetId);

            var assetObjectDTOs = _cacheProvider.Get<IEnumerable<AssetObjectDTO>>(cacheKey, regionKey);

            if (assetObjectDTOs == null)
            {
                assetObjectDTOs = await _assetObjectService.GetAssetObjectsForAssetAsync(assetId, includeHiddenObjects);
                _cacheProvider.Add(cacheKey, assetObjectDTOs, regionKey);
            }
            return assetObjectDTOs;
        }
        /// <summary>
        /// Not cached: each call is passed straight to the inner service.
        /// </summary>
        public async Task<IEnumerable<AssetObjectDealDTO>> GetAssetObjectByMarketsIdAsync(IList<int> marketIds, IList<int> unitTypes, decimal? areaFrom, decimal? areaTo, SpaceSearchAvailabilities availability)
        {
            return await _assetObjectService.GetAssetObjectByMarketsIdAsync(marketIds, unitTypes, areaFrom, areaTo, availability);
        }
        public async Task<IEnumerable<FullAssetObjectDTO>> GetAssetObjectsAsync(bool onlyAvailable = false)
        {
            Logger.Debug("CachedAssetObjectService: Requesting asset objects from cache");

            var cacheKey = BuildCacheKeyForGlobalAssetObjects(onlyAvailable);
            // This list spans assets, so it goes in the shared all-assets region rather than a
            // per-asset one; onlyAvailable true and false are cached as separate entries.
            var regionKey = BuildRegionKeyForAllAssets();

            var assetObjects = _cacheProvider.Get<IEnumerable<FullAssetObjectDTO>>(cacheKey, regionKey);
           
            if (assetObjects == null)
            {
                assetObjects = await _assetObjectService.GetAssetObjectsAsync(onlyAvailable);
                _cacheProvider.Add(cacheKey, assetObjects, regionKey);
            }

            return assetObjects;
        }

        #region CacheKey, RegionKey

        /// <summary>
        /// Each Build helper wraps its ids in a key object and reads the string through the
        /// matching CalculateCacheKey or CalculateRegionKey overload.
        /// </summary>
        private string BuildCacheKeyForAssetObject(int assetObjectId)
        {
            return CalculateCacheKey(new AssetObjectCacheKey(assetObjectId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForFullAssetObject(int assetObjectId)
        {
            return CalculateCacheKey(new AssetObjectFullCacheKey(assetObjectId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllAssetObjects(int assetId, bool includeHiddenObjects)
        {
            return CalculateCacheKey(new AssetObjectsCacheKey(assetId, includeHiddenObjects, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForGlobalAssetObjects(bool onlyAvailable)
        {
            return CalculateCacheKey(new GlobalAssetObjectsCacheKey(_userContext.BrokerId, _userContext.Role,onlyAvailable));
        }

        private string BuildRegionKeyForAsset(int assetId)
        {
            return CalculateRegionKey(new AssetRegionKey(assetId));
        }

        private string BuildRegionKeyForAllAssets()
        {
            return CalculateRegionKey(new AssetsRegionKey());
        }

        /// <summary>
        /// The public Calculate overloads back the ICacheDecorated interfaces declared on the
        /// class; each returns the string the key object exposes, so the key format is set by the
        /// key classes.
        /// </summary>
        public string CalculateRegionKey(AssetRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateRegionKey(AssetsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(AssetObjectCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(AssetObjectFullCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(AssetObjectsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(GlobalAssetObjectsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        #endregion
    }
}
