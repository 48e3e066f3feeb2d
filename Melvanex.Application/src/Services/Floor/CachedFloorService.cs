/*
 * Wraps an inner FloorService and serves floor reads from an application cache, falling back to
 * the inner service on a miss and storing what it returns. Every entry is filed under a region
 * built from the asset id, and under a key object that combines a floor, asset or asset-object id
 * with the current user's BrokerId and Role. The same id therefore yields separate entries for
 * different brokers or roles. Create and update calls go to the inner service first, then write
 * the resulting single-floor DTOs into the cache; delete only forwards the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Floor
{

  /// <summary>
  /// Implements ICacheDecorated once per key type, so it exposes one CalculateCacheKey overload per
  /// key class and one CalculateRegionKey for the shared asset region.
  /// </summary>
  public class CachedFloorService : IFloorService, ICacheDecorated<AssetRegionKey, FloorCacheKey>, ICacheDecorated<AssetRegionKey, FloorFullCacheKey>, ICacheDecorated<AssetRegionKey, FloorsByAssetCacheKey>, ICacheDecorated<AssetRegionKey, FloorsByAssetObjectCacheKey>
  {
    private static readonly ILogger Logger = LoggerFactory.CreateLog();

    private readonly IAppCacheProvider _cacheProvider;
    /// <summary>
    /// Holds the concrete FloorService rather than IFloorService, so this decorator always
    /// delegates to that class and never to another decorator.
    /// </summary>
    private readonly FloorService _floorService;
    /// <summary>
    /// Read each time a key is built, so keys follow the user context as it is when the call runs.
    /// </summary>
    private readonly IUserContext<int> _userContext;

    public CachedFloorService( IAppCacheProvider cacheProvider, FloorService floorService, IUserContext<int> userContext )
    {
      _cacheProvider = cacheProvider;
      _floorService = floorService;
      _userContext = userContext;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<FloorDTO>> CreateRangeAsync( int assetId, int assetObjectId, int count, bool autonumerate )
    {
      Logger.Debug( $"CachedFloorService: Creating floor range for asset {assetId} object {assetObjectId}" );

      // The inner call completes before anything is cached, so if it throws, no entries are
      // written.
      var floors = await _floorService.CreateRangeAsync( assetId, assetObjectId, count, autonumerate );

      Logger.Debug( $"CachedFloorService: Storing newly created floor range to cache" );
      foreach ( var floor in floors )
        _cacheProvider.Add( BuildCacheKeyForFloor( floor.Id ), floor, BuildRegionKeyForAsset( assetId ) );
      return floors;
    }

    /// <inheritdoc/>
    public async Task<FloorDTO> UpdateAsync( int id, int assetId, int assetObjectId, UpdateFloorRequest request )
    {
      Logger.Debug( $"CachedFloorService: Updating async floor {request} Id {id} for asset Id {assetId} object Id {assetObjectId}" );
      var dto = await _floorService.UpdateAsync( id, assetId, assetObjectId, request );

      Logger.Debug( $"CachedFloorService: Saving updated floor {dto.Id} to cache" );
      // AddOrUpdate takes the region before the value, unlike Add; the update function ignores the
      // old entry and returns the new DTO, so an existing entry is replaced outright.
      _cacheProvider.AddOrUpdate( BuildCacheKeyForFloor( dto.Id ), BuildRegionKeyForAsset( assetId ), dto, o => dto );
      return dto;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<FloorDTO>> UpdateFloorsForAssetObjectAsync( int assetId, int assetObjectId, IEnumerable<FloorDTO> floorDTOs )
    {
      Logger.Debug( $"CachedFloorService: Update floors for asset {assetId} object {assetObjectId}" );

      var floors = await _floorService.UpdateFloorsForAssetObjectAsync( assetId, assetObjectId, floorDTOs );

      Logger.Debug( $"CachedFloorService: Storing updated floors to cache" );
      foreach ( var dto in floors )
        _cacheProvider.AddOrUpdate( BuildCacheKeyForFloor( dto.Id ), BuildRegionKeyForAsset( assetId ), dto, ( obj ) =>
        {
          return dto;
        } );

      return floors;
    }

    /// <inheritdoc/>
    public async Task DeleteAsync( int id, int assetId, int assetObjectId )
    {
      Logger.Debug( $"CachedFloorService: Deleting floor {id}" );
      // Only the inner service is called here; no cache entry is added or removed.
      await _floorService.DeleteAsync( id, assetId, assetObjectId );
    }

    /// <inheritdoc/>
    public async Task<FloorDTO> GetByIdAsync( int id, int assetId, int assetObjectId )
    {
      Logger.Debug( $"CachedFloorService: Requesting floor {id} for asset {assetId} object {assetObjectId} from cache" );

      var cacheKey = BuildCacheKeyForFloor( id );
      var regionKey = BuildRegionKeyForAsset( assetId );

      var dto = _cacheProvider.Get<FloorDTO>( cacheKey, regionKey );
      // A null from the cache counts as a miss; the result of the inner service is then added
      // under the same key and region.
      if ( dto == null )
      {
        dto = await _floorService.GetByIdAsync( id, assetId, assetObjectId );
        _cacheProvider.Add( cacheKey, dto, regionKey );
      }
      return dto;
    }

    /// <inheritdoc/>
    public async Task<FullFloorDTO> GetFullObjectByIdAsync( int id, int assetId, int assetObjectId )
    {
      Logger.Debug( $"CachedFloorService: Requesting full floor {id} for asset {assetId} object {assetObjectId} from cache" );

      // Uses the "fullfloor_" key rather than the "floor_" key, so a FullFloorDTO and a FloorDTO
      // for the same id are stored separately.
      var cacheKey = BuildCacheKeyForFullFloor( id );
      var regionKey = BuildRegionKeyForAsset( assetId );

      var dto = _cacheProvider.Get<FullFloorDTO>( cacheKey, regionKey );
      if ( dto == null )
      {
        dto = await _floorService.GetFullObjectByIdAsync( id, assetId, assetObjectId );
        _cacheProvider.Add( cacheKey, dto, regionKey );
      }
      return dto;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<FloorDTO>> GetObjectsForAssetAsync( int assetId )
    {
      Logger.Debug( $"CachedFloorService: Requesting floors for asset {assetId} from cache" );

      var cacheKey = BuildCacheKeyForAllFloorsByAsset( assetId );
      var regionKey = BuildRegionKeyForAsset( assetId );

      var dtos = _cacheProvider.Get<IEnumerable<FloorDTO>>( cacheKey, regionKey );
      if ( dtos == null )
      {
        dtos = await _floorService.GetObjectsForAssetAsync( assetId );
        _cacheProvider.Add( cacheKey, dtos, regionKey );
      }
      return dtos;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<FloorDTO>> GetObjectsForAssetObjectAsync( int assetId, int assetObjectId )
    {
      Logger.Debug( $"CachedFloorService: Requesting floors for asset object {assetObjectId} from cache" );

      // The key is built from assetObjectId only, while the region comes from assetId, so both ids
      // take part in the lookup.
      var cacheKey = BuildCacheKeyForAllFloorsByAssetObject( assetObjectId );
      var regionKey = BuildRegionKeyForAsset( assetId );

      var dtos = _cacheProvider.Get<IEnumerable<FloorDTO>>( cacheKey, regionKey );
      if ( dtos == null )
      {
        dtos = await _floorService.GetObjectsForAssetObjectAsync( assetId, assetObjectId );
        _cacheProvider.Add( cacheKey, dtos, regionKey );
      }
      return dtos;
    }

    private string BuildCacheKeyForFloor( int floorId )
    {
      // For floor 7 the key object's Prefix is "floor_7"; CacheKeyBase, given BrokerId and Role,
      // produces the final string.
      return CalculateCacheKey( new FloorCacheKey( floorId, _userContext.BrokerId, _userContext.Role ) );
    }

    private string BuildCacheKeyForFullFloor( int floorId )
    {
      return CalculateCacheKey( new FloorFullCacheKey( floorId, _userContext.BrokerId, _userContext.Role ) );
    }

    private string BuildCacheKeyForAllFloorsByAsset( int assetId )
    {
      return CalculateCacheKey( new FloorsByAssetCacheKey( assetId, _userContext.BrokerId, _userContext.Role ) );
    }

    private string BuildCacheKeyForAllFloorsByAssetObject( int assetObjectId )
    {
      return CalculateCacheKey( new FloorsByAssetObjectCacheKey( assetObjectId, _userContext.BrokerId, _userContext.Role ) );
    }

    /// <summary>
    /// All four key kinds for one asset share this region, e.g. a floor entry and the asset's floor
    /// list both sit under the region for asset 12.
    /// </summary>
    private string BuildRegionKeyForAsset( int assetId )
    {
      return CalculateRegionKey( new AssetRegionKey( assetId ) );
    }

    /// <summary>
    /// Returns the string the region key object already computed; the string itself is not changed
    /// here.
    /// </summary>
    public string CalculateRegionKey( AssetRegionKey regionKey )
    {
      return regionKey.RegionKey;
    }

    /// <summary>
    /// Each overload only reads CacheKey from the key object, so the key text is set entirely by
    /// the key class and CacheKeyBase.
    /// </summary>
    public string CalculateCacheKey( FloorCacheKey cacheKey )
    {
      return cacheKey.CacheKey;
    }

    public string CalculateCacheKey( FloorFullCacheKey cacheKey )
    {
      return cacheKey.CacheKey;
    }

    public string CalculateCacheKey( FloorsByAssetCacheKey cacheKey )
    {
      return cacheKey.CacheKey;
    }

    public string CalculateCacheKey( FloorsByAssetObjectCacheKey cacheKey )
    {
      return cacheKey.CacheKey;
    }
  }

  /// <summary>
  /// Key for a single FloorDTO; Prefix carries the floor id and the base class receives the broker
  /// and role ids, which may be null.
  /// </summary>
  public class FloorCacheKey : CacheKeyBase
  {
    private readonly int _id;

    protected override string Prefix
    {
      // For id 7 this yields "floor_7".
      get { return $"floor_{_id}"; }
    }

    public FloorCacheKey( int id, int? userBrokerId, int? userRoleId ) : base( userBrokerId, userRoleId )
    {
      _id = id;
    }
  }

  /// <summary>
  /// Key for a FullFloorDTO, kept apart from FloorCacheKey by its "fullfloor_" prefix.
  /// </summary>
  public class FloorFullCacheKey : CacheKeyBase
  {
    private readonly int _id;

    protected override string Prefix
    {
      get { return $"fullfloor_{_id}"; }
    }

    public FloorFullCacheKey( int id, int? userBrokerId, int? userRoleId ) : base( userBrokerId, userRoleId )
    {
      _id = id;
    }
  }

  /// <summary>
  /// Key for the list of floors under one asset object; for asset object 5 the prefix is
  /// "floors_assetobject_5".
  /// </summary>
  public class FloorsByAssetObjectCacheKey : CacheKeyBase
  {
    private readonly int _assetObjectId;

    protected override string Prefix
    {
      get { return $"floors_assetobject_{_assetObjectId}"; }
    }

    public FloorsByAssetObjectCacheKey( int assetObjectId, int? userBrokerId, int? userRoleId ) : base( userBrokerId, userRoleId )
    {
      _assetObjectId = assetObjectId;
    }
  }

  /// <summary>
  /// Key for the list of floors under one asset; for asset 12 the prefix is "floors_asset_12",
  /// which differs from the asset-object prefix for the same number.
  /// </summary>
  public class FloorsByAssetCacheKey : CacheKeyBase
  {
    private readonly int _assetId;

    protected override string Prefix
    {
      get { return $"floors_asset_{_assetId}"; }
    }

    public FloorsByAssetCacheKey( int assetId, int? userBrokerId, int? userRoleId ) : base( userBrokerId, userRoleId )
    {
      _assetId = assetId;
    }
  }
}
