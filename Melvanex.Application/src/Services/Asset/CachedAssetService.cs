/*
 * Wraps AssetService with a read-through cache: reads of one asset, its full form, its ranges, the
 * asset list, searches and cities first ask IAppCacheProvider and, on a miss, load from the inner
 * service and store the result. Every cache key carries the caller's BrokerId from IUserContext,
 * and all but the ranges key also carry the Role, so callers with different brokers or roles keep
 * separate entries. Entries go to one of two regions: a per-asset region keyed by asset id, or one
 * shared region for lists, searches and cities. Create and update write the returned DTO back for
 * the caller; the other calls pass straight through to AssetService.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO;
using Melvanex.Application.DTO.AssetAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Application.Context;

namespace Melvanex.Application.Services.Asset
{
    public class CachedAssetService : IAssetService,
        ICacheDecorated<AssetRegionKey, AssetCacheKey>,
        ICacheDecorated<AssetRegionKey, AssetFullCacheKey>,
        ICacheDecorated<AssetsRegionKey, AssetsCacheKey>,
        ICacheDecorated<AssetsRegionKey, AssetSearchCacheKey>
    {
        /// <summary>
        /// One logger shared by all instances; every call here writes only Debug traces.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        /// <summary>
        /// Concrete inner service that does the real work on each cache miss and for each uncached
        /// call.
        /// </summary>
        private readonly AssetService _assetService;
        /// <summary>
        /// Source of the caller's BrokerId and Role, which the Build helpers put into the cache
        /// keys so entries are not shared across brokers or roles.
        /// </summary>
        private readonly IUserContext<int> _userContext;

        #region Constructors

        public CachedAssetService(
            IAppCacheProvider cacheProvider,
            AssetService assetService,
            IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _assetService = assetService;
            _userContext = userContext;
        }

        #endregion Constructors

        #region Interface Impl

        /// <summary>
        /// Filtered list reads skip the cache and always reach AssetService.
        /// </summary>
        public async Task<IEnumerable<AssetDTO>> GetAssetsAsync(AssetsSearchRequest request)
        {
            Logger.Debug(@"CachedAssetService: Getting assets async by filter");

            return await _assetService.GetAssetsAsync(request);
        }

        public async Task<AssetDTO> GetAsync(int id)
        {
            Logger.Debug($"CachedAssetService: Requesting asset {id} from cache");
            var cacheKey = BuildCacheKeyForAsset(id);
            var regionKey = BuildRegionKeyForAsset(id);

            // A null from the cache counts as a miss, so a null result from AssetService is never
            // served from cache and is loaded again on the next call.
            var asset = _cacheProvider.Get<AssetDTO>(cacheKey, regionKey);

            if (asset == null)
            {
                asset = await _assetService.GetAsync(id);

                // Stored under this caller's key only; a caller with another broker or role misses
                // and loads a separate copy.
                _cacheProvider.Add(cacheKey, asset, regionKey);
            }

            return asset;
        }

        public async Task<IEnumerable<AssetDTO>> GetAssetsAsync(int? brokerId)
        {
            Logger.Debug($"CachedAssetService: Requesting assets from cache");
            // The key holds the requested brokerId as well as the caller's BrokerId and Role, so
            // the same brokerId asked for under two roles gives two entries.
            var cacheKey = BuildCacheKeyForAllAssets(brokerId);
            // All list entries share the one assets region, unlike the single-asset reads.
            var regionKey = BuildRegionKeyForAllAssets();

            var assetList = _cacheProvider.Get<IEnumerable<AssetDTO>>(cacheKey, regionKey);

            if (assetList == null)
            {
                assetList = await _assetService.GetAssetsAsync(brokerId);

                _cacheProvider.Add(cacheKey, assetList, regionKey);
            }

            return assetList;
        }

        public async Task<FullAssetDTO> GetFullAsync(int id)
        {
            Logger.Debug($"CachedAssetService: Requesting full asset {id} from cache");
            // The full asset has its own cache key but the same per-asset region as GetAsync and
            // GetAssetRanges.
            var cacheKey = BuildCacheKeyForFullAsset(id);
            var regionKey = BuildRegionKeyForFullAsset(id);

            var asset = _cacheProvider.Get<FullAssetDTO>(cacheKey, regionKey);

            if (asset == null)
            {
                asset = await _assetService.GetFullAsync(id);

                _cacheProvider.Add(cacheKey, asset, regionKey);
            }

            return asset;
        }

        /// <summary>
        /// Only the caller's own single-asset entry is added; the service's AssetCreatedEvent has
        /// cleared the list, search and city entries of the shared assets region.
        /// </summary>
        public async Task<AssetDTO> CreateAsync(CreateAssetRequest request)
        {
            Logger.Debug($"CachedAssetService: Creating new asset {request}");

            var asset = await _assetService.CreateAsync(request);

            Logger.Debug($"CachedAssetService: Storing newly created asset {asset.Id} to cache");
            // Both keys are built from the returned asset's Id, so the inner service must return a
            // non-null DTO here.
            _cacheProvider.Add(BuildCacheKeyForAsset(asset.Id), asset, BuildRegionKeyForAsset(asset.Id));

            return asset;
        }

        /// <summary>
        /// The archived asset's entries went with the asset and list regions that the service's
        /// AssetChangedEvent cleared.
        /// </summary>
        public async Task<AssetDTO> MoveToArchiveAsync(int id)
        {
            Logger.Debug($"CachedAssetService: Moving asset {id} to archive");

            var asset = await _assetService.MoveToArchiveAsync(id);

            Logger.Debug($"CachedAssetService: Deleting archived asset {asset.Id} from cache");

            return asset;
        }

        public async Task<AssetDTO> UpdateAsync(int id, UpdateAssetRequest request)
        {
            Logger.Debug($"CachedAssetService: Updating async asset {request}");

            var dto = await _assetService.UpdateAsync(id, request);

            Logger.Debug($"CachedAssetService: Saving updated asset {dto.Id} to cache");
            // AddOrUpdate takes the region before the value, unlike Add, and its update delegate
            // ignores the old entry and returns the new dto. Only this caller's broker-and-role
            // entry is replaced; the full-asset and ranges entries for the id are not touched
            // here.
            _cacheProvider.AddOrUpdate(BuildCacheKeyForAsset(dto.Id), BuildRegionKeyForAsset(dto.Id), dto, obj => dto);

            return dto;
        }

        /// <summary>
        /// Image changes pass straight through; no cache entry is read or written here.
        /// </summary>
        public Task ResetImage(int assetId)
        {
            return _assetService.ResetImage(assetId);
        }

        public Task SetImage(int assetId, ImageFile imageFile)
        {
            return _assetService.SetImage(assetId, imageFile);
        }

        public async Task<AssetRangesDTO> GetAssetRanges(int assetId)
        {
            Logger.Debug($"CachedAssetService: Requesting ranges for asset {assetId} from cache");
            // The ranges key holds the asset id and the caller's BrokerId but not the Role, so
            // every role under one broker shares this entry.
            var cacheKey = BuildCacheKeyForAssetRanges(assetId);
            var regionKey = BuildRegionKeyForAssetRanges(assetId);

            var assetRanges = _cacheProvider.Get<AssetRangesDTO>(cacheKey, regionKey);

            if (assetRanges == null)
            {
                assetRanges = await _assetService.GetAssetRanges(assetId);

                _cacheProvider.Add(cacheKey, assetRanges, regionKey);
            }

            return assetRanges;
        }

        /// <summary>
        /// Every filter and the page are in the key, so each page of a search has its own entry.
        /// </summary>
        public async Task<AssetSearchResponse> FindByCriteria(AssetSearchCriteriaDTO criteria)
        {
            Logger.Debug("CachedAssetService: searching for asset in cache");

            // The brokerId argument comes from the user context, not from criteria, so two brokers
            // running the same filters get separate entries.
            var cacheKey = BuildCacheKeyForAssetsSearch(criteria.Markets,
                criteria.Cities,
                criteria.AssetIds,
                criteria.AssetName,
                criteria.AssetAddress,
                _userContext.BrokerId,
                criteria.SortBy,
                criteria.SortDirection,
                criteria.PageNumber,
                criteria.PageSize);

            // Search pages share the assets region with the asset lists and the cities.
            var regionKey = BuildRegionKeyForAllAssets();

            var assets = _cacheProvider.Get<AssetSearchResponse>(cacheKey, regionKey);

            if (assets == null)
            {
                // The whole criteria object goes to AssetService, so any criteria field that
                // changes the result must also be added to the key above, or requests differing
                // only in it would share one cached page.
                assets = await _assetService.FindByCriteria(criteria);

                _cacheProvider.Add(cacheKey, assets, regionKey);
            }

            return assets;
        }

        /// <summary>
        /// Statistics, global stats and markets are not cached; each call reaches AssetService.
        /// </summary>
        public async Task<AssetExtendedStatisticsDTO> GetStatisticsAsync(int? assetId)
        {
            return await _assetService.GetStatisticsAsync(assetId);
        }

        public async Task<GlobalStatsDTO> GetGlobalStatsAsync(GlobalStatsCriteria searchCriteria)
        {
            return await _assetService.GetGlobalStatsAsync(searchCriteria);
        }

        public async Task<IEnumerable<MarketDTO>> GetMarketsAsync()
        {
            return await _assetService.GetMarketsAsync();
        }

        public async Task<IEnumerable<string>> GetCities()
        {
            Logger.Debug("CachedAssetService: searching for cities in cache");

            // The city key holds only the caller's BrokerId and Role, so every call by the same
            // broker and role shares one city list.
            var cacheKey = BuildCacheKeyForCitySearch();

            var regionKey = BuildRegionKeyForAllAssets();

            var cities = _cacheProvider.Get<IEnumerable<string>>(cacheKey, regionKey);

            if (cities == null)
            {
                cities = await _assetService.GetCities();

                _cacheProvider.Add(cacheKey, cities, regionKey);
            }

            return cities;
        }

        /// <summary>
        /// Archive and broker-change checks are never cached, so each call asks AssetService again.
        /// </summary>
        public async Task<AssetRequirentsValidationResponse> CheckRequirementsForArchiving(int id)
        {
            return await _assetService.CheckRequirementsForArchiving(id);
        }

        public async Task<AssetRequirentsValidationResponse> CheckRequirementsForBrokerChanging(int id)
        {
            return await _assetService.CheckRequirementsForBrokerChanging(id);
        }

        #endregion Interface Impl

        #region ICacheDecorated Impl

        #region AssetRegionKey

        /// <summary>
        /// Each Calculate method returns the string the key object has already built; the Build
        /// helpers below reach the keys only through these overloads.
        /// </summary>
        public string CalculateRegionKey(AssetRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(AssetCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(AssetFullCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(AssetRangesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        #endregion AssetRegionKey

        #region AssetsRegionKey

        /// <summary>
        /// Region key for the single shared assets region used by lists, searches and cities.
        /// </summary>
        public string CalculateRegionKey(AssetsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(AssetSearchCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(AssetsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(CitySearchCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        #endregion AssetsRegionKey

        #endregion ICacheDecorated Impl

        #region Private methods

        /// <summary>
        /// Adds the caller's BrokerId and Role to the asset id, so one asset is cached once per
        /// broker and role.
        /// </summary>
        private string BuildCacheKeyForAsset(int assetId)
        {
            return CalculateCacheKey(new AssetCacheKey(assetId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForFullAsset(int assetId)
        {
            return CalculateCacheKey(new AssetFullCacheKey(assetId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllAssets(int? brokerId)
        {
            return CalculateCacheKey(new AssetsCacheKey(brokerId, _userContext.BrokerId, _userContext.Role));
        }

        /// <summary>
        /// Parameters arrive in a different order from the AssetSearchCacheKey constructor, which
        /// takes the name and address filters before cities and asset ids; keep this mapping when
        /// adding fields.
        /// </summary>
        private string BuildCacheKeyForAssetsSearch(
            int[] markets,
            string[] cities,
            int[] assets,
            string filter,
            string addressFilter,
            int? brokerId,
            string sortOrder,
            int sortDirection,
            int pageNumber,
            int pageSize)
        {
            return CalculateCacheKey(
                new AssetSearchCacheKey(markets,
                    filter,
                    addressFilter,
                    cities,
                    assets,
                    brokerId,
                    sortOrder,
                    sortDirection,
                    pageNumber,
                    pageSize,
                    _userContext.BrokerId,
                    _userContext.Role));
        }

        private string BuildCacheKeyForAssetRanges(int assetId)
        {
            return CalculateCacheKey(new AssetRangesCacheKey(assetId, _userContext.BrokerId));
        }

        private string BuildCacheKeyForCitySearch()
        {
            return CalculateCacheKey(new CitySearchCacheKey(
                    _userContext.BrokerId,
                    _userContext.Role));
        }

        /// <summary>
        /// The asset, full-asset and ranges region builders all make AssetRegionKey(assetId), so
        /// the three kinds of entry for one asset share a region.
        /// </summary>
        private string BuildRegionKeyForAsset(int assetId)
        {
            return CalculateRegionKey(new AssetRegionKey(assetId));
        }

        private string BuildRegionKeyForFullAsset(int assetId)
        {
            return CalculateRegionKey(new AssetRegionKey(assetId));
        }

        private string BuildRegionKeyForAssetRanges(int assetId)
        {
            return CalculateRegionKey(new AssetRegionKey(assetId));
        }

        /// <summary>
        /// A parameterless AssetsRegionKey gives one region that holds every list, search and city
        /// entry for all callers.
        /// </summary>
        private string BuildRegionKeyForAllAssets()
        {
            return CalculateRegionKey(new AssetsRegionKey());
        }

        #endregion Private methods
    }
}
