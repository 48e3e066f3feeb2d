/*
 * Wraps a SpaceService with a region-based cache. Reads look up a string key in the cache provider
 * and, on a miss, call the inner service and store what it returns. Writes call the inner service
 * first and then put the returned space into the single-space entry. Each key comes from a small
 * key object that also receives the current user's broker id and role. Entries are grouped by
 * region: most live in their asset's region, while empty-filter searches share one spaces region.
 * Statistics, filtered searches and the archiving check go straight to the inner service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Space
{
  /// <summary>
  /// Implements ISpaceService by delegating to the concrete SpaceService. The ICacheDecorated pairs
  /// are met by the public CalculateRegionKey and CalculateCacheKey overloads at the end, each of
  /// which pairs a key type with the asset region.
  /// </summary>
  public class CachedSpaceService : ISpaceService, ICacheDecorated<AssetRegionKey, SpaceCacheKey>
                                  , ICacheDecorated<AssetRegionKey, SpaceFullCacheKey>
                                  , ICacheDecorated<AssetRegionKey, SpacesByAssetCacheKey>
                                  , ICacheDecorated<AssetRegionKey, SpacesByAssetObjectCacheKey>
                                  , ICacheDecorated<AssetRegionKey, SpacesByFloorCacheKey>
  {
    private readonly IAppCacheProvider _cacheProvider;
    private readonly SpaceService _spaceService;
    /// <summary>
    /// Read every time a key is built, so the broker id and role passed into a key object are those
    /// of the user making that call.
    /// </summary>
    private readonly IUserContext<int> _userContext;
    /// <summary>
    /// Static, so one logger is shared by every instance of this decorator.
    /// </summary>
    private static readonly ILogger Logger = Infrastructure.Logging.Base.LoggerFactory.CreateLog();
    public CachedSpaceService(IAppCacheProvider cacheProvider, SpaceService spaceService, IUserContext<int> userContext)
    {
      _cacheProvider = cacheProvider;
      _spaceService = spaceService;
      _userContext = userContext;
    }

    public async Task<SpaceBaseDTO> CreateAsync(
      int assetId, 
      int assetObjectId, 
      int floorId,
      CreateSpaceRequest request)
    {
      Logger.Debug($"CachedSpaceService: Creating new space {request} for asset {assetId} object {assetObjectId} floor {floorId}");
      // The inner service is awaited before any cache write, so if it throws, the exception
      // propagates and nothing is added to the cache.
      var dto = await _spaceService.CreateAsync(assetId, assetObjectId, floorId, request);
      Logger.Debug($"CachedSpaceService: Storing newly created space {dto.Id} to cache");
      // Only the single-space entry is added here; the service's AssetChangedEvent has already
      // cleared the asset region, so the lists are read again with the new space.
      _cacheProvider.Add(BuildCacheKeyForSpace(dto.Id), dto, BuildRegionKeyForAsset(assetId));
      return dto;
    }

    public async Task<SpaceBaseDTO> UpdateAsync(int id, int assetId, int assetObjectId, int floorId, UpdateSpaceRequest request)
    {
      Logger.Debug($"CachedSpaceService: Updating async space {request} Id {id} for asset Id {assetId} object Id {assetObjectId} floor Id {floorId}");
      var dto = await _spaceService.UpdateAsync(id, assetId, assetObjectId, floorId, request);
      Logger.Debug($"CachedSpaceService: Saving updated space {dto.Id} to cache");
      // The fresh dto is written into the single-space key only; the per-asset, per-object,
      // per-floor and full-space entries went with the asset region that the service's
      // AssetChangedEvent cleared.
      _cacheProvider.AddOrUpdate(BuildCacheKeyForSpace(dto.Id), BuildRegionKeyForAsset(assetId), dto, x => dto);
      return dto;
    }

    public async Task<SpaceBaseDTO> UpdateBasicDataAsync(UpdateSpaceBasicDataRequest request)
    {
      Logger.Debug($"CachedSpaceService: Updating async space basic data {request}");
      // The region comes from request.AssetId here, because this overload has no separate asset
      // argument.
      var dto = await _spaceService.UpdateBasicDataAsync(request);
      Logger.Debug($"CachedSpaceService: Saving updated space {dto.Id} to cache");
      // The update delegate ignores the existing value and returns dto, so an entry already under
      // this key is replaced outright rather than merged.
      _cacheProvider.AddOrUpdate(BuildCacheKeyForSpace(dto.Id), BuildRegionKeyForAsset(request.AssetId), dto, x => dto);
      return dto;
    }

    public async Task DeleteAsync(int id, int assetId)
    {
      Logger.Debug($"CachedSpaceService: Deleting space {id}");
      // No cache entry is touched here; the service's AssetChangedEvent clears the asset region
      // that holds the single-space and list entries.
      await _spaceService.DeleteAsync(id, assetId);
    }

    public async Task<SpaceDTO> GetByIdAsync(int id, int assetId)
    {
      Logger.Debug($"CachedSpaceService: Requesting space {id} for asset {assetId} from cache");
      var cacheKey = BuildCacheKeyForSpace(id);
      var regionKey = BuildRegionKeyForAsset(assetId);

      // A result equal to default(SpaceDTO) is treated as a miss. The inner service's result is
      // then added under the same key and region, so the next call with the same id, asset and
      // user context is served from the cache.
      var dto = _cacheProvider.Get<SpaceDTO>(cacheKey, regionKey);
      if (dto == default(SpaceDTO))
      {
        dto = await _spaceService.GetByIdAsync(id, assetId);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    public async Task<FullSpaceDTO> GetFullByIdAsync(int id, int assetId)
    {
      Logger.Debug($"CachedSpaceService: Requesting full space {id} for asset {assetId} from cache");
      // Uses its own key type so that the full and base forms of one space never share an entry,
      // e.g. space 5 gives prefixes "fullspace_5" and "space_5".
      var cacheKey = BuildCacheKeyForFullSpace(id);
      var regionKey = BuildRegionKeyForAsset(assetId);

      var dto = _cacheProvider.Get<FullSpaceDTO>(cacheKey, regionKey);
      if (dto == default(FullSpaceDTO))
      {
        dto = await _spaceService.GetFullByIdAsync(id, assetId);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetAsync(int assetId)
    {
      Logger.Debug($"CachedSpaceService: Requesting spaces for asset {assetId} from cache");
      // The list of all spaces of one asset is keyed by the asset id and stored in that same
      // asset's region.
      var cacheKey = BuildCacheKeyForAllSpacesByAsset(assetId);
      var regionKey = BuildRegionKeyForAsset(assetId);

      var dto = _cacheProvider.Get<IEnumerable<SpaceBaseDTO>>(cacheKey, regionKey);
      if (dto == default(IEnumerable<SpaceBaseDTO>))
      {
        dto = await _spaceService.GetSpacesForAssetAsync(assetId);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetObjectAsync(int assetId, int assetObjectId)
    {
      Logger.Debug($"CachedSpaceService: Requesting spaces for asset {assetId} object {assetObjectId} from cache");
      // The key holds only the asset-object id; the asset id is used just to choose the region and
      // for the inner call.
      var cacheKey = BuildCacheKeyForAllSpacesByAssetObject(assetObjectId);
      var regionKey = BuildRegionKeyForAsset(assetId);

      var dto = _cacheProvider.Get<IEnumerable<SpaceBaseDTO>>(cacheKey, regionKey);
      if (dto == default(IEnumerable<SpaceBaseDTO>))
      {
        dto = await _spaceService.GetSpacesForAssetObjectAsync(assetId, assetObjectId);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForFloorAsync(int assetId, int assetObjectId, int floorId)
    {
      Logger.Debug($"CachedSpaceService: Requesting spaces for asset {assetId} object {assetObjectId} floor {floorId} from cache");
      // Only the floor id goes into the key; the asset-object id is passed to the inner service
      // but does not distinguish cache entries.
      var cacheKey = BuildCacheKeyForAllSpacesByFloor(floorId);
      var regionKey = BuildRegionKeyForAsset(assetId);

      var dto = _cacheProvider.Get<IEnumerable<SpaceBaseDTO>>(cacheKey, regionKey);
      if (dto == default(IEnumerable<SpaceBaseDTO>))
      {
        dto = await _spaceService.GetSpacesForFloorAsync(assetId, assetObjectId, floorId);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    public async Task<SpaceSearchResponse> FindByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria)
    {
      // Only searches whose filter is empty are cached; any other criteria go straight to the
      // inner service each time.
      if (!searchCriteria.IsEmptyFilter)
      {
        return await _spaceService.FindByCriteriaAsync(searchCriteria); // Non cached request
      }

      Logger.Debug($"CachedSpaceService: Requesting spaces by empty criteria from cache");
      // Only the first asset id and the availability, cast to int, go into the key. For example,
      // AssetIds [7, 9] with availability 2 gives prefix "spaces_asset_7_availability_2". A null
      // or empty array gives "spaces_asset__availability_2", because a null int? interpolates as
      // an empty string.
      var cacheKey = BuildCacheKeyForSpaces(searchCriteria.AssetIds == null || searchCriteria.AssetIds.Length == 0 ? (int?)null : searchCriteria.AssetIds[0], (int)searchCriteria.Availability);
      // One parameterless region holds every empty-filter search result, whatever asset it
      // concerns, apart from the per-asset regions.
      var regionKey = BuildRegionKeyForSpaces();

      var dto = _cacheProvider.Get<SpaceSearchResponse>(cacheKey, regionKey);
      if (dto == default(SpaceSearchResponse))
      {
        dto = await _spaceService.FindByCriteriaAsync(searchCriteria);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    /// <summary>
    /// Passed through with no cache lookup or store.
    /// </summary>
    public Task<SpaceStatsDTO> GetStatsByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria)
    {
      return _spaceService.GetStatsByCriteriaAsync(searchCriteria); // Non cached request
    }

    public Task<SpaceStatisticDTO> GetSpaceStatsAsync(SpaceSearchCriteriaRequest searchCriteria)
    {
      // Also passed through uncached, like the stats call above.
      return _spaceService.GetSpaceStatsAsync(searchCriteria);
    }

    public async Task<IEnumerable<SpaceDTO>> GetAvailableSpaces(int assetId, int assetObjectId, int[] spaceTypes)
    {
      Logger.Debug($"CachedSpaceService: Requesting available spaces for asset {assetId}");
      // The key lists the space types in the given order, so [1, 4] and [4, 1] become separate
      // entries. A null array makes String.Join throw while the key is built, before the cache or
      // the service is reached.
      var cacheKey = BuildCacheKeyForAvailableSpacesByDate(assetId, assetObjectId, spaceTypes);
      var regionKey = BuildRegionKeyForAsset(assetId);

      var dto = _cacheProvider.Get<IEnumerable<SpaceDTO>>(cacheKey, regionKey);
      if (dto == default(IEnumerable<SpaceDTO>))
      {
        dto = await _spaceService.GetAvailableSpaces(assetId, assetObjectId, spaceTypes);
        _cacheProvider.Add(cacheKey, dto, regionKey);
      }
      return dto;
    }

    /// <summary>
    /// Takes the asset id first and the space id second, the reverse of GetByIdAsync. The returned
    /// space then overwrites the single-space entry the same way an update does.
    /// </summary>
    public async Task<SpaceBaseDTO> Archive(int assetId, int id)
    {
      Logger.Debug($"CachedSpaceService: Archiving async space Id {id} for asset Id {assetId}");
      var dto = await _spaceService.Archive(assetId, id);
      Logger.Debug($"CachedSpaceService: Saving updated space {dto.Id} to cache");
      _cacheProvider.AddOrUpdate(BuildCacheKeyForSpace(dto.Id), BuildRegionKeyForAsset(assetId), dto, x => dto);
      return dto;
    }

    /// <summary>
    /// Mirrors Archive: the inner call runs first, then its result replaces the single-space entry
    /// in the asset's region.
    /// </summary>
    public async Task<SpaceBaseDTO> UnArchive(int assetId, int id)
    {
      Logger.Debug($"CachedSpaceService: UnArchiving async space Id {id} for asset Id {assetId}");
      var dto = await _spaceService.UnArchive(assetId, id);
      Logger.Debug($"CachedSpaceService: Saving updated space {dto.Id} to cache");
      _cacheProvider.AddOrUpdate(BuildCacheKeyForSpace(dto.Id), BuildRegionKeyForAsset(assetId), dto, x => dto);
      return dto;
    }

    public async Task<SpaceRequirentsValidationResponse> CheckRequirementsForArchiving(int assetId, int id)
    {
      // Uncached check, forwarded as is.
      return await _spaceService.CheckRequirementsForArchiving(assetId, id);
    }


    /// <summary>
    /// Each builder makes a new key object per call from the given id plus the current broker id
    /// and role, then turns it into a string through the matching CalculateCacheKey overload.
    /// </summary>
    private string BuildCacheKeyForSpace(int spaceId)
    {
      return CalculateCacheKey(new SpaceCacheKey(spaceId, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForFullSpace(int spaceId)
    {
      return CalculateCacheKey(new SpaceFullCacheKey(spaceId, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForAllSpacesByAsset(int assetId)
    {
      return CalculateCacheKey(new SpacesByAssetCacheKey(assetId, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForAllSpacesByAssetObject(int assetObjectId)
    {
      return CalculateCacheKey(new SpacesByAssetObjectCacheKey(assetObjectId, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForAllSpacesByFloor(int floorId)
    {
      return CalculateCacheKey(new SpacesByFloorCacheKey(floorId, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForAvailableSpacesByDate(int assetId, int assetObjectId, int[] spaceTypes)
    {
      return CalculateCacheKey(new SpacesAvailableByDateCacheKey(assetId, assetObjectId, spaceTypes, _userContext.BrokerId, _userContext.Role));
    }

    private string BuildCacheKeyForSpaces(int? assetId, int availability)
    {
      return CalculateCacheKey(new SpacesCacheKey(assetId, availability, _userContext.BrokerId, _userContext.Role));
    }


    /// <summary>
    /// The region is built from the asset id alone, with no user data, so one asset's region holds
    /// the entries of every broker and role for that asset.
    /// </summary>
    private string BuildRegionKeyForAsset(int assetId)
    {
      return CalculateRegionKey(new AssetRegionKey(assetId));
    }

    /// <summary>
    /// SpacesRegionKey takes no arguments, so every call yields the same region.
    /// </summary>
    private string BuildRegionKeyForSpaces()
    {
      return CalculateRegionKey(new SpacesRegionKey());
    }

    /// <summary>
    /// Each overload returns the string already exposed by the key object; how that string is
    /// composed lies in the key classes and their base.
    /// </summary>
    public string CalculateRegionKey(AssetRegionKey regionKey)
    {
      return regionKey.RegionKey;
    }

    public string CalculateRegionKey(SpacesRegionKey regionKey)
    {
      return regionKey.RegionKey;
    }

    public string CalculateCacheKey(SpaceCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpaceFullCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpacesByAssetCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpacesByAssetObjectCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpacesByFloorCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpacesAvailableByDateCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
    public string CalculateCacheKey(SpacesCacheKey cacheKey)
    {
      return cacheKey.CacheKey;
    }
  }

  #region Cache Keys
  /// <summary>
  /// Key for empty-filter search results; it is built from an optional asset id and an availability
  /// value and is stored in the spaces region.
  /// </summary>
  public class SpacesCacheKey : CacheKeyBase
  {
    private readonly int? _assetId;
    private readonly int _availability;

    public SpacesCacheKey(int? assetId, int availability, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _assetId = assetId;
      _availability = availability;
    }

    /// <summary>
    /// A null asset id renders as nothing, e.g. availability 0 with no asset gives
    /// "spaces_asset__availability_0".
    /// </summary>
    protected override string Prefix
    {
      get { return $"spaces_asset_{_assetId}_availability_{_availability}"; }
    }
  }
  public class SpaceCacheKey : CacheKeyBase
  {
    private readonly int _id;
    public SpaceCacheKey(int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _id = id;
    }

    /// <summary>
    /// Shared by reads and writes of a single space, so CreateAsync, UpdateAsync, Archive and
    /// UnArchive write into the entry that GetByIdAsync reads.
    /// </summary>
    protected override string Prefix
    {
      get { return $"space_{_id}"; }
    }
  }
  public class SpaceFullCacheKey : CacheKeyBase
  {
    private readonly int _id;
    public SpaceFullCacheKey(int id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _id = id;
    }

    protected override string Prefix
    {
      // Distinct prefix keeps the full form of a space apart from the base form under the same id.
      get { return $"fullspace_{_id}"; }
    }
  }
  public class SpacesByAssetCacheKey : CacheKeyBase
  {
    private readonly int _assetId;

    public SpacesByAssetCacheKey(int assetId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _assetId = assetId;
    }
    protected override string Prefix
    {
      get { return $"spaces_asset_{_assetId}"; }
    }
  }
  /// <summary>
  /// Key for the available-spaces list, built from asset, asset object and space types together.
  /// </summary>
  public class SpacesAvailableByDateCacheKey : CacheKeyBase
  {
    private readonly int _assetId;
    private readonly int _assetObjectId;
    /// <summary>
    /// The array is kept by reference, so Prefix reflects its contents at the moment the key string
    /// is read.
    /// </summary>
    private readonly int[] _spaceTypes;

    public SpacesAvailableByDateCacheKey(int assetId, int assetObjectId, int[] spaceTypes, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _assetId = assetId;
      _assetObjectId = assetObjectId;
      _spaceTypes = spaceTypes;
    }

    protected override string Prefix
    {
      // For example, asset 3, object 8 and types [1, 4] give
      // "available_spaces__assetId_3_assetObjectId_8_types_1-4"; an empty array ends the prefix in
      // "types_".
      get { return $"available_spaces__assetId_{_assetId}_assetObjectId_{_assetObjectId}_types_{String.Join<int>("-", _spaceTypes)}"; }
    }
  }
  public class SpacesByFloorCacheKey : CacheKeyBase
  {
    private readonly int _floorId;

    public SpacesByFloorCacheKey(int floorId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _floorId = floorId;
    }
    protected override string Prefix
    {
      // The floor id alone forms the prefix, so floors are told apart only by id within their
      // asset's region.
      get { return $"spaces_floor_{_floorId}"; }
    }
  }
  public class SpacesByAssetObjectCacheKey : CacheKeyBase
  {
    private readonly int _assetObjectId;

    public SpacesByAssetObjectCacheKey(int assetObjectId, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
    {
      _assetObjectId = assetObjectId;
    }
    protected override string Prefix
    {
      // As with floors, only the asset-object id appears in the prefix; the asset separates
      // entries through the region.
      get { return $"spaces_assetobject_{_assetObjectId}"; }
    }
  }
  #endregion
}
