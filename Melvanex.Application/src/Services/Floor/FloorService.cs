/*
 * Manages the floors of an asset object inside an asset, scoped to the current user's broker
 * through the asset and asset-object lookups. Each public method first calls the security
 * service's CanDo with an activity. It then loads the asset, and in most methods the asset object,
 * throwing NotFoundException when either is absent, before it reads or changes floors. Changes run
 * inside a context created by the floor repository. Spaces of a floor being removed are deleted
 * through the space service before the floor itself. Write operations publish an
 * AssetChangedEvent, and entities are turned into DTOs by the type adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.Services.Space;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.DataAccess.Repositories.FloorAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Floor
{
    public class FloorService : IFloorService
    {
        /// <summary>
        /// One logger instance is shared by every FloorService, since the field is static.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAssetRepository _assetRepository;
        private readonly IAssetObjectRepository _assetObjectRepository;
        private readonly IFloorsRepository _floorRepository;
        private readonly ISpaceService _spaceService;
        private readonly IUserContext<int> _userContext;
        private readonly ISecurityService _securityService;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        /// <summary>
        /// All collaborators arrive through injection and are stored as given, with no null checks.
        /// </summary>
        public FloorService(IAssetRepository assetRepository,
            IAssetObjectRepository assetObjectRepository,
            IFloorsRepository floorRepository,
            ISpaceService spaceService,
            IUserContext<int> userContext,
            ISecurityService securityService,
            ITypeAdapter typeAdapter,
            IEventBus eventBus)
        {
            _assetRepository = assetRepository;
            _assetObjectRepository = assetObjectRepository;
            _floorRepository = floorRepository;
            _spaceService = spaceService;
            _userContext = userContext;
            _securityService = securityService;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        /// <summary>
        /// Appends count new floors to an asset object and returns their DTOs in creation order.
        /// Each new floor gets an Order one past the previous one and a Number that is the next
        /// integer string not already used by an existing floor. With count 0 nothing is inserted,
        /// but the event is still published and an empty list is returned.
        /// </summary>
        public async Task<IEnumerable<FloorDTO>> CreateRangeAsync(int assetId, int assetObjectId, int count,
            bool autonumerate)
        {
            Logger.Debug($"FloorService: Create new floor for asset Id {assetId} asset object Id {assetObjectId}");
            _securityService.CanDo(Activities.FloorAgg.CreateFloor);
            var fdtos = new List<FloorDTO>();
            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floors = await _floorRepository.FindAsync(
                FloorSpecifications.ByAssetIdAndObjectId(assetId, assetObjectId, _userContext.BrokerId));
            // Numbers that are not plain integers, such as "B1", count as 0 here. The sequence is
            // lazy, so Count and Max below each re-run the parse over the loaded floors.
            var floorNumbers = floors.Select(t => int.TryParse(t.Number, out var n) ? n : 0);
            int serial;
            if (!autonumerate)
            {
                // Without autonumerate, numbering continues from the count of existing floors, not
                // their values, e.g. floors "1", "2", "7" give serial 3 and the next new floor is
                // "4"; numbers already taken are skipped below.
                serial = floors.Count();
            }
            else
            {
                // With autonumerate, numbering continues from the largest numeric Number. For
                // example, floors "1", "2", "7" give serial 7, so the first new floor is "8". With
                // no floors, or only non-numeric ones, serial is 0 and numbering starts at "1".
                serial = floorNumbers.Count() > 0 ? floorNumbers.Max() : 0;
            }

            var orders = floors.Select(t => t.Order);
            // With no existing floors lastOrder is 1, so the first created floor gets Order 2.
            // Otherwise new orders continue upward from the highest existing Order, one per
            // created floor.
            var lastOrder = orders.Count() > 0 ? orders.Max() : 1;

            using (var dbContext = _floorRepository.CreateContext())
            {
                for (var i = 0; i < count; i++)
                {
                    var f = new Domain.Aggregates.FloorAgg.Floor();
                    f.AssetId = assetId;
                    f.AssetObjectId = assetObjectId;
                    f.BrokerId = asset.BrokerId;
                    f.Order = lastOrder + 1;
                    lastOrder++;
                    // Skips numbers held by floors that existed before the call. For example, with
                    // existing "3" and "4" and serial 2, "3" and "4" are both found, serial
                    // reaches 4 and the floor gets "5". Floors created earlier in this loop are
                    // never checked, because serial only moves upward past them.
                    while (floors.Any(t => t.Number == $"{serial + 1}"))
                        serial++;
                    f.Number = $"{serial + 1}";
                    serial++;

                    // The id returned by the insert is stored on the entity before mapping, so the
                    // returned DTO carries the new id.
                    f.Id = await _floorRepository.InsertAsync(f, dbContext);
                    fdtos.Add(_typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(f));
                }

                // Published once for the whole batch, after all inserts and still inside the
                // context scope.
                _eventBus.Publish(Envelope.Create<IEvent>(new AssetChangedEvent(assetId)));
            }

            return fdtos;
        }

        /// <summary>
        /// Overwrites Number, Order and Description of one floor. Number must not be blank and must
        /// be unique among floors of the same asset object, ignoring the floor itself. The
        /// uniqueness check runs before the existence check, so a duplicate Number gives
        /// AlreadyExistsException even when id matches no floor.
        /// </summary>
        public async Task<FloorDTO> UpdateAsync(int id, int assetId, int assetObjectId, UpdateFloorRequest request)
        {
            Logger.Debug($"FloorService: Update floor Id {id} for asset Id {assetId} asset object Id {assetObjectId}");
            _securityService.CanDo(Activities.FloorAgg.UpdateFloor);

            if (string.IsNullOrWhiteSpace(request.Number))
                throw new BadRequestException("Floor should have the Number field");

            var asset = await _assetRepository.FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floors = await _floorRepository.FindAsync(
                FloorSpecifications.ByAssetIdAndObjectId(assetId, assetObjectId, _userContext.BrokerId));
            if (floors.Any(t => t.Number == request.Number && t.Id != id))
                throw new AlreadyExistsException("The Number field of Floor should be unique.");

            // The floor is searched only in the list already scoped to this asset, asset object
            // and broker. An id belonging to another asset object therefore ends in
            // NotFoundException.
            var floor = floors.SingleOrDefault(t => t.Id == id);
            if (floor == null)
                throw new NotFoundException($"Unable to find floor Id {id}");

            floor.Number = request.Number;
            floor.Order = request.Order;
            floor.Description = request.Description;
            using (var dbContext = _floorRepository.CreateContext())
            {
                await _floorRepository.UpdateAsync(floor, dbContext);
            }

            _eventBus.Publish(Envelope.Create<IEvent>(new AssetChangedEvent(assetId)));
            return _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(floor);
        }

        /// <summary>
        /// Makes the asset object's floor set match floorDTOs. Existing floors missing from the
        /// list are deleted along with their spaces, entries with a positive id are updated, and
        /// the rest are inserted. The activity checked is UpdateAssetObject rather than a floor
        /// activity.
        /// </summary>
        public async Task<IEnumerable<FloorDTO>> UpdateFloorsForAssetObjectAsync(int assetId, int assetObjectId,
            IEnumerable<FloorDTO> floorDTOs)
        {
            Logger.Debug($"FloorService: Update floors for asset Id {assetId} asset object Id {assetObjectId}");
            _securityService.CanDo(Activities.AssetObjectAgg.UpdateAssetObject);

            // Both input checks run before any lookup. Number uniqueness uses exact string
            // equality, so "1" and "01" count as different numbers.
            if (floorDTOs.Any(t => string.IsNullOrWhiteSpace(t.Number)))
                throw new BadRequestException("Floor should have the Number field");

            if (floorDTOs.GroupBy(t => t.Number).Any(g => g.Count() > 1))
                throw new BadRequestException("The Number field of Floor should be unique.");

            var asset = await _assetRepository.FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            // Ids of zero mark new floors; every other id is treated as a floor to keep.
            var preservedFloorsIds = floorDTOs.Where(t => t.Id != 0).Select(t => t.Id).ToList();
            var floors = await _floorRepository.FindAsync(FloorSpecifications.ByAssetIdAndObjectId(assetId,
                assetObjectId, _userContext.BrokerId));
            // Any positive id that is not among this asset object's floors aborts the call before
            // anything is deleted.
            var missingFloor = floorDTOs.FirstOrDefault(t => t.Id > 0 && floors.All(f => f.Id != t.Id));
            if (missingFloor != null)
                throw new NotFoundException($"Unable to find floor Id {missingFloor.Id}");
            // This is a lazy query over the loaded floors, evaluated when the delete loop
            // enumerates it.
            var floorsToDelete = floors.Where(obj => !preservedFloorsIds.Contains(obj.Id));
            var floorDtos = new List<FloorDTO>();
            using (var dbContext = _floorRepository.CreateContext())
            {
                foreach (var f in floorsToDelete)
                {
                    // Spaces are removed one at a time through the space service. These calls are
                    // not given dbContext, so they are not tied to it.
                    foreach (var s in await _spaceService.GetSpacesForFloorAsync(assetId, assetObjectId, f.Id))
                    {
                        await _spaceService.DeleteAsync(s.Id, assetId);
                    }

                    await _floorRepository.DeleteAsync(f, dbContext);
                }

                foreach (var floorDTO in floorDTOs)
                {
                    // The earlier missing-floor check guarantees that Single finds a match for a
                    // positive id. New floors take Number, Order and Description from the adapter
                    // mapping. Existing floors get those fields copied explicitly below. Both
                    // kinds have their asset, asset object and broker ids overwritten.
                    var f = floorDTO.Id <= 0
                        ? _typeAdapter.Create<FloorDTO, Domain.Aggregates.FloorAgg.Floor>(floorDTO)
                        : floors.Single(t => t.Id == floorDTO.Id);
                    f.AssetId = assetId;
                    f.AssetObjectId = assetObjectId;
                    f.BrokerId = asset.BrokerId;
                    if (f.Id > 0)
                    {
                        f.Number = floorDTO.Number;
                        f.Order = floorDTO.Order;
                        f.Description = floorDTO.Description;
                        await _floorRepository.UpdateAsync(f, dbContext);
                    }
                    else
                    {
                        f.Id = await _floorRepository.InsertAsync(f, dbContext);
                    }

                    // Results follow the order of floorDTOs, and inserted floors carry their new
                    // ids.
                    floorDtos.Add(_typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(f));
                }

                _eventBus.Publish(Envelope.Create<IEvent>(new AssetChangedEvent(assetId)));
            }

            return floorDtos;
        }

        /// <summary>
        /// Removes one floor after deleting all of its spaces through the space service, then
        /// publishes the change event.
        /// </summary>
        public async Task DeleteAsync(int id, int assetId, int assetObjectId)
        {
            Logger.Debug($"FloorService: Delete floor Id {id} for asset Id {assetId} asset object Id {assetObjectId}");
            _securityService.CanDo(Activities.FloorAgg.DeleteFloor);

            var asset = await _assetRepository.FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            // The floor is loaded by id alone. BelongsTo then rejects it unless it sits under the
            // requested asset and asset object, and the broker scope comes from the asset lookup
            // above.
            var floor = await _floorRepository.FindByIdAsync(id);
            if (floor == null || !BelongsTo(floor, assetId, assetObjectId))
                throw new NotFoundException($"Unable to find floor Id {id}");

            using (var dbContext = _floorRepository.CreateContext())
            {
                foreach (var s in await _spaceService.GetSpacesForFloorAsync(assetId, assetObjectId, floor.Id))
                {
                    await _spaceService.DeleteAsync(s.Id, assetId);
                }

                await _floorRepository.DeleteAsync(floor, dbContext);
                _eventBus.Publish(Envelope.Create<IEvent>(new AssetChangedEvent(assetId)));
            }
        }

        /// <summary>
        /// Returns one floor as a FloorDTO after the same asset, asset-object and ownership checks
        /// that DeleteAsync uses.
        /// </summary>
        public async Task<FloorDTO> GetByIdAsync(int id, int assetId, int assetObjectId)
        {
            Logger.Debug($"FloorService: Getting floor by Id {id} assetId {assetId} assetObjectId {assetObjectId}");
            _securityService.CanDo(Activities.FloorAgg.ReadFloor);

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset is null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject is null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floor = await _floorRepository.FindByIdAsync(id);
            if (floor is null || !BelongsTo(floor, assetId, assetObjectId))
                throw new NotFoundException($"Unable to find floor Id {id}");
            return _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(floor);
        }

        /// <summary>
        /// Compares only the asset and asset-object ids, not the broker. Callers check broker
        /// ownership through the asset lookup first.
        /// </summary>
        private static bool BelongsTo(Domain.Aggregates.FloorAgg.Floor floor, int assetId, int assetObjectId)
        {
            return floor.AssetId == assetId && floor.AssetObjectId == assetObjectId;
        }

        /// <summary>
        /// Like GetByIdAsync, but also loads the floor's spaces from the space service and converts
        /// them from SpaceBaseDTO to SpaceDTO.
        /// </summary>
        public async Task<FullFloorDTO> GetFullObjectByIdAsync(int id, int assetId, int assetObjectId)
        {
            Logger.Debug($"FloorService: Getting floor by Id {id}");
            _securityService.CanDo(Activities.FloorAgg.ReadFloor);

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset is null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject is null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floor = await _floorRepository.FindByIdAsync(id);
            if (floor is null || !BelongsTo(floor, assetId, assetObjectId))
                throw new NotFoundException($"Unable to find floor Id {id}");
            var fullFloor = _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FullFloorDTO>(floor);
            // Spaces are fetched with the id argument after the floor has passed BelongsTo, so
            // they belong to the checked floor.
            fullFloor.Spaces = _typeAdapter.Create<IEnumerable<SpaceBaseDTO>, IEnumerable<SpaceDTO>>(await _spaceService.GetSpacesForFloorAsync(assetId, assetObjectId, id));
            return fullFloor;
        }

        /// <summary>
        /// Returns floors across all asset objects of the asset, with no asset-object check and no
        /// sort order.
        /// </summary>
        public async Task<IEnumerable<FloorDTO>> GetObjectsForAssetAsync(int assetId)
        {
            Logger.Debug($"FloorService: Getting floor by Asset Id {assetId}");
            _securityService.CanDo(Activities.FloorAgg.ReadFloor);

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset is null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            // The broker argument is null, so broker scoping rests only on the asset lookup above.
            // The returned sequence is lazy, so mapping runs each time the caller enumerates it.
            var floors = await _floorRepository.FindAsync(FloorSpecifications.ByAssetId(assetId, null));
            return floors.Select(t => _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(t));
        }

        /// <summary>
        /// Returns the asset object's floors sorted by Order. Broker scoping comes from the two
        /// lookups, since the floor query passes null for the broker.
        /// </summary>
        public async Task<IEnumerable<FloorDTO>> GetObjectsForAssetObjectAsync(int assetId, int assetObjectId)
        {
            Logger.Debug($"FloorService: Getting floor by Asset Id {assetId} and Asset Object Id {assetObjectId}");
            _securityService.CanDo(Activities.FloorAgg.ReadFloor);

            var asset = await _assetRepository.FindSingleAsync(
                AssetSpecifications.ById(assetId, _userContext.BrokerId),
                AssetSpecifications.Sorted.ById());
            if (asset is null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName());
            if (assetObject is null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floors = await _floorRepository.FindAsync(
                FloorSpecifications.ByAssetIdAndObjectId(assetId, assetObjectId, null),
                FloorSpecifications.Sorted.ByOrder());
            // The mapping is deferred in the same way as in GetObjectsForAssetAsync.
            return floors.Select(t => _typeAdapter.Create<Domain.Aggregates.FloorAgg.Floor, FloorDTO>(t));
        }
    }
}
