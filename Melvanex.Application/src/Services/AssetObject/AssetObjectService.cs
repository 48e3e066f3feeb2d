/*
 * Manages the asset objects that belong to an asset, scoped to the current user's broker:
 * creating, editing, syncing a whole list, deleting and reading them. Most methods first load the
 * asset with the broker id from the user context and throw NotFoundException when it is not found,
 * so an asset of another broker looks the same as a missing one. Each write method works inside a
 * context created by the asset object repository and then publishes an AssetChangedEvent for the
 * asset. The type adapter converts between domain objects, requests and DTOs in both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using static Melvanex.Application.Security.Activities.AssetAgg;
using static Melvanex.Application.Security.Activities.AssetObjectAgg;
using Melvanex.Application.Services.Floor;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.DataAccess.Repositories.FloorAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.AssetObject
{
    /// <summary>
    /// Each method reads the broker id from the injected user context when it runs; the fields
    /// below are only set in the constructor.
    /// </summary>
    public class AssetObjectService : IAssetObjectService
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the service.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly IAssetRepository _assetRepository;
        private readonly IAssetObjectRepository _assetObjectRepository;
        private readonly IFloorsRepository _floorRepository;
        private readonly IUserContext<int> _userContext;
        private readonly ISecurityService _securityService;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IFloorService _floorService;
        private readonly IEventBus _eventBus;

        /// <summary>
        /// Stores the injected collaborators as given; none is checked for null here, so a missing
        /// one only shows up when a method first uses it.
        /// </summary>
        public AssetObjectService(IAssetRepository assetRepository, IAssetObjectRepository assetObjectRepository, IFloorsRepository floorRepository,IUserContext<int> userContext, ISecurityService securityService, ITypeAdapter typeAdapter, IFloorService floorService, IEventBus eventBus)
        {
            _assetRepository = assetRepository;
            _assetObjectRepository = assetObjectRepository;
            _floorRepository = floorRepository;
            _userContext = userContext;
            _securityService = securityService;
            _typeAdapter = typeAdapter;
            _floorService = floorService;
            _eventBus = eventBus;
        }

        public async Task<AssetObjectDTO> CreateAssetObjectAsync(int assetId, CreateAssetObjectRequest request)
        {
            Logger.Debug($"AssetObjectService: Create new asset object for asset Id {assetId}");

            // The create permission is checked before the asset is looked up.
            _securityService.CanDo(CreateAssetObject);
            // The asset id is matched together with the broker id, so an asset of another broker
            // comes back null and leads to the NotFoundException below.
            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }

            // Creat the object
            var assetObject = _typeAdapter.Create<CreateAssetObjectRequest, Domain.Aggregates.AssetObjectAgg.AssetObject>(request);
            // AssetId and BrokerId come from the loaded asset, not from the request, so the new
            // object is tied to the asset that passed the broker check.
            assetObject.AssetId = asset.Id;
            assetObject.BrokerId = asset.BrokerId;
            using (var context = _assetObjectRepository.CreateContext())
            {
                var insertedId = await _assetObjectRepository.InsertAsync(assetObject, context);
                // Re-reads the row by the id the insert returned, so the DTO reflects what was
                // stored rather than the mapped request.
                assetObject = await _assetObjectRepository.FindByIdAsync(insertedId);
            }

            // Published after the context is disposed, so listeners hear of the change once the
            // write step is over.
            _eventBus.Publish(new AssetChangedEvent(asset.Id));
            return _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(assetObject);
        }

        public async Task<AssetObjectDTO> UpdateAssetObjectAsync(int id, int assetId, UpdateAssetObjectRequest request)
        {
            Logger.Debug($"AssetObjectService: Update asset object Id {id} for asset Id {assetId}");

            _securityService.CanDo(UpdateAssetObject);

            // Find the asset
            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }

            // Matched by object id and asset id together, so an object of another asset gives
            // NotFoundException.
            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(id, asset.Id),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
            {
                throw new NotFoundException($"Unable to find asset object Id {id}");
            }
            // Copies the request values onto the loaded entity in place; the returned DTO is built
            // from this same instance.
            _typeAdapter.Update<UpdateAssetObjectRequest, Domain.Aggregates.AssetObjectAgg.AssetObject>(request, assetObject);

            using (var context = _assetObjectRepository.CreateContext())
            {
                await _assetObjectRepository.UpdateAsync(assetObject, context);
            }

            _eventBus.Publish(new AssetChangedEvent(asset.Id));
            return _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(assetObject);
        }

        /// <summary>
        /// Makes the asset's object list match the given DTOs: stored objects whose ids are absent
        /// are deleted, positive ids are updated and the rest are inserted. Example: stored ids 1,
        /// 2 and 3 with DTOs of ids 2 and 0 delete 1 and 3, update 2, insert one new object and
        /// return two DTOs in input order.
        /// </summary>
        public async Task<IEnumerable<AssetObjectDTO>> UpdateAssetObjectsForAssetAsync(int assetId, IEnumerable<AssetObjectDTO> assetObjectDTOs)
        {
            List<int> preservedObjectIds;
            Logger.Debug($"AssetObjectService: Update asset object list for asset Id {assetId}");

            // Uses the asset-level update permission, not the asset object permissions used by the
            // single-object methods.
            _securityService.CanDo(UpdateAsset);

            // Find the asset
            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }
            // Any nonzero id counts as kept; a DTO with id 0 is a new object and never keeps a
            // stored one alive.
            preservedObjectIds = assetObjectDTOs.Where(obj => obj.Id != 0).Select(obj => obj.Id).ToList();

            // Find object to delete
            var assetObjects = await _assetObjectRepository.FindAsync(AssetObjectSpecification.ByAssetId(assetId, _userContext.BrokerId));
            // Throws before any delete or write when a positive id is not among this asset's
            // loaded objects, so a bad id leaves the stored list untouched.
            var missingObject = assetObjectDTOs.FirstOrDefault(obj => obj.Id > 0 && assetObjects.All(t => t.Id != obj.Id));
            if (missingObject != null)
            {
                throw new NotFoundException($"Unable to find asset object Id {missingObject.Id}");
            }
            // A deferred query, enumerated inside the context below; stored objects whose ids are
            // in the kept list are left out of it.
            var objectsToDelete = assetObjects.Where(obj => !preservedObjectIds.Contains(obj.Id));
            var updatedObjects = new List<AssetObjectDTO>();

            using (var context = _assetObjectRepository.CreateContext())
            {
                // Delete unchecked objects
                foreach (var assetObject in objectsToDelete)
                {
                    // Every delete runs before any update or insert, all within the same context.
                    await _assetObjectRepository.DeleteAsync(assetObject, context);
                }

                foreach (var objectDTO in assetObjectDTOs)
                {
                    // A positive id matches exactly one object already loaded for this asset and
                    // broker; an id from another asset or broker was refused above, before any
                    // delete, so objects outside this asset cannot be edited through this call.
                    var assetObject = objectDTO.Id > 0 ?
                         assetObjects.Single(t => t.Id == objectDTO.Id) :
                         _typeAdapter.Create<AssetObjectDTO, Domain.Aggregates.AssetObjectAgg.AssetObject>(objectDTO);
                    // Set on both paths, so a new object is attached to this asset and broker
                    // whatever the DTO carried.
                    assetObject.AssetId = assetId;
                    assetObject.BrokerId = asset.BrokerId;
                    if (assetObject.Id > 0) // Update existing
                    {
                        // Existing objects only take Name and IsDisplayOnStackingPlan from the
                        // DTO; their other DTO fields are not applied.
                        assetObject.Name = objectDTO.Name;
                        assetObject.IsDisplayOnStackingPlan = objectDTO.IsDisplayOnStackingPlan;
                        await _assetObjectRepository.UpdateAsync(assetObject, context);
                    }
                    else // Create new
                    {
                        // Stores the new id on the entity so the returned DTO carries it.
                        assetObject.Id = await _assetObjectRepository.InsertAsync(assetObject, context);
                    }
                    // The result keeps the order of the input DTOs, and deleted objects are not in
                    // it.
                    updatedObjects.Add(_typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(assetObject));
                }
            }

            _eventBus.Publish(new AssetChangedEvent(asset.Id));
            return updatedObjects;
        }

        /// <summary>
        /// The asset and the object are both looked up before the delete permission is checked, so
        /// a missing asset or object throws NotFoundException first.
        /// </summary>
        public async Task DeleteAssetObject(int id, int assetId)
        {
            Logger.Debug($"AssetObjectService: Delete Asset Object Id {assetId}");

            // Find the asset
            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find Asset Id {assetId}");
            }
            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(id, asset.Id),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
            {
                throw new NotFoundException($"Unable to find asset object Id {id}");
            }

            _securityService.CanDo(ArchiveAssetObject);

            using (var context = _assetObjectRepository.CreateContext())
            {
                // The floor service gets an empty floor list for this asset object before its row
                // is deleted; it is not handed the context, so its work runs outside it.
                await _floorService.UpdateFloorsForAssetObjectAsync(assetId, id, new List<FloorDTO>());
                await _assetObjectRepository.DeleteAsync(assetObject, context);

                Logger.LogInfo($"AssetObjectService: Asset object Id {id} for asset Id {assetId} deleted");
            }

            // Published only after the floor call and the delete have both finished.
            _eventBus.Publish(new AssetChangedEvent(asset.Id));
        }

        public async Task<AssetObjectDTO> GetAssetObjectByIdAsync(int id, int assetId)
        {
            Logger.Debug($"AssetObjectService: Getting asset object by Id {id}");

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }

            // The asset lookup runs before the read permission check, so a missing asset throws
            // NotFoundException before the check is reached.
            _securityService.CanDo(ReadAssetObject);

            // Matched by both ids, so an object of another asset is reported as not found.
            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(id, assetId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
            {
                throw new NotFoundException($"Unable to find asset object Id {id}");
            }

            return _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(assetObject);
        }

        public async Task<FullAssetObjectDTO> GetFullAssetObjectByIdAsync(int id, int assetId)
        {
            Logger.Debug($"AssetObjectService: Getting full asset objects by Id {id}");

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }

            _securityService.CanDo(ReadAssetObject);

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(id, assetId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
            {
                throw new NotFoundException($"Unable to find asset object Id {id}");
            }

            // Floors linked to this asset and object, sorted by their order.
            var floors = await _floorRepository.FindAsync(
                FloorSpecifications.ByAssetIdAndObjectId(assetId, id),
                FloorSpecifications.Sorted.ByOrder());
            var result = _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, FullAssetObjectDTO>(assetObject);
            // Mapped lazily, so each floor is converted when the Floors sequence is enumerated.
            result.Floors = floors.Select(t => _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(t));

            return result;
        }

        public async Task<IEnumerable<AssetObjectDTO>> GetAssetObjectsForAssetAsync(int assetId, bool includeHiddenObjects = false)
        {
            Logger.Debug($"AssetObjectService: Getting asset objects for asset Id {assetId}, include hidden objects: {includeHiddenObjects}");

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
            {
                throw new NotFoundException($"Unable to find asset Id {assetId}");
            }

            _securityService.CanDo(ListAssetObjects);

            // Hidden objects are left out unless includeHiddenObjects is true; both branches
            // filter by asset and broker and sort by name.
            var assetObjects = await _assetObjectRepository.FindAsync(includeHiddenObjects ?
                    AssetObjectSpecification.ByAssetId(assetId, _userContext.BrokerId) :
                    AssetObjectSpecification.VisibleByAssetId(assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            // A lazy select: DTOs are created when the caller enumerates the result.
            return assetObjects.Select(elem => _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(elem));
        }

        public async Task<IEnumerable<AssetObjectDealDTO>> GetAssetObjectByMarketsIdAsync(
            IList<int> marketIds,
            IList<int> unitTypes,
            decimal? areaFrom,
            decimal? areaTo,
            SpaceSearchAvailabilities availability)
        {
            // No asset lookup here; results are scoped only by the broker id, null area bounds are
            // passed through as they are, and the availability enum goes to the repository as its
            // integer value.
            var assetObjects = await _assetObjectRepository.FindAllByMarketAndTypeIds(_userContext.BrokerId, marketIds, unitTypes, areaFrom, areaTo, (int) availability);

            return assetObjects.Select(elem => _typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObjectDeal, AssetObjectDealDTO>(elem));
        }

        public async Task<IEnumerable<FullAssetObjectDTO>> GetAssetObjectsAsync(bool onlyAvailable = false)
        {
            Logger.Debug("AssetObjectService: Getting asset objects ");

            _securityService.CanDo(ListAssetObjects);

            // Loads all of the broker's asset objects; each result row takes AssetName from the
            // object's Asset.
            var assetObjects = await _assetObjectRepository.FindAllByBrokerId(_userContext.BrokerId);
            var resultList = assetObjects
                .Select(elem => new FullAssetObjectDTO(_typeAdapter.Create<Domain.Aggregates.AssetObjectAgg.AssetObject, AssetObjectDTO>(elem)) { AssetName = elem.Asset.Name });

            // When onlyAvailable is true, a second query fetches the broker's available ids and
            // only rows whose Id is among them are returned.
            if (onlyAvailable)
            {
                var availableAssetObjectIds = await _assetObjectRepository.FindAvailableIdsByBrokerId(_userContext.BrokerId);

                // The id list is materialised inside the filter, once for every row it checks, and
                // the filter runs when the caller enumerates the result.
                return resultList.Where(r => availableAssetObjectIds.ToList().Contains(r.Id));
            }

            return resultList;
        }
    }
}
