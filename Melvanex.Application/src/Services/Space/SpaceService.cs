/*
 * Handles create, update, delete, archive, restore, read, search and statistics requests for
 * spaces, each of which belongs to an asset, an asset object and a floor. Most write paths first
 * load the parent records scoped to the current broker and throw NotFoundException when one is
 * missing. They then check a permission, write through a repository inside a context that is
 * disposed right after, publish change events on the event bus and map the entity to a DTO with
 * the type adapter. A space number is stored either as an integer or as text, and read paths
 * rebuild a single string from it. Listing and search paths drop, one item at a time, the spaces
 * the caller may not read. ProcessJoinedEntity enriches search and detail DTOs with contract data,
 * parent names and a vacancy day count.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.Application.DTO.SpaceAgg;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.AssetObjectAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.FloorAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Events.SpaceAvailabilityStats;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;
using Melvanex.Domain.Aggregates.ContractAgg;

#endregion

namespace Melvanex.Application.Services.Space
{
    using Space = Melvanex.Domain.Aggregates.SpaceAgg.Space;
    using Contract = Melvanex.Domain.Aggregates.ContractAgg.Contract;

    public class SpaceService : ISpaceService
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the service.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        private readonly IAssetRepository _assetRepository;
        private readonly IAssetObjectRepository _assetObjectRepository;
        private readonly IFloorsRepository _floorRepository;
        /// <summary>
        /// Two space repositories are held: this one serves creation, search, statistics and the
        /// joined single-space read, and the one below serves updates, deletes, archiving and the
        /// plain listings.
        /// </summary>
        private readonly IFullSpaceRepository _fullSpaceRepository;
        private readonly ISpaceRepository _spaceRepository;
        private readonly IDealRepository _dealRepository;
        private readonly IContractRepository _contractRepository;
        private readonly ISecurityService _securityService;
        /// <summary>
        /// Supplies BrokerId, which scopes asset, floor and search queries, and LocaleId, which is
        /// passed to the joined reads and searches.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        /// <summary>
        /// Stores the injected collaborators as they are given; no null checks are made here.
        /// </summary>
        public SpaceService(
            IAssetRepository assetRepository,
            IAssetObjectRepository assetObjectRepository,
            IFloorsRepository floorRepository,
            IFullSpaceRepository fullSpaceRepository,
            ISpaceRepository spaceRepository,
            IContractRepository contractRepository,
            IDealRepository dealRepository,
            ISecurityService securityService, IUserContext<int> userContext,
            ITypeAdapter typeAdapter, IEventBus eventBus)
        {
            _assetRepository = assetRepository;
            _assetObjectRepository = assetObjectRepository;
            _floorRepository = floorRepository;
            _fullSpaceRepository = fullSpaceRepository;
            _spaceRepository = spaceRepository;
            _contractRepository = contractRepository;
            _dealRepository = dealRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        /// <summary>
        /// The permission is checked before any lookup. The asset, asset object and floor are then
        /// loaded as a chain, each filtered by the ids above it and the current broker, so a floor
        /// id from another asset or broker ends in NotFoundException.
        /// </summary>
        public async Task<SpaceBaseDTO> CreateAsync(int assetId, int assetObjectId, int floorId,
            CreateSpaceRequest request)
        {
            Logger.Debug($"SpaceService: Creating new space async {request}" +
                        $", assetId = {assetId}, assetObjectId={assetObjectId}, floorId={floorId}.");

            // Checked against the activity alone, since no space exists yet; the call is used as a
            // gate and its outcome is not inspected here.
            _securityService.CanDo(Activities.SpaceAgg.CreateSpace);
            var asset =
                await _assetRepository
                    .FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId), AssetSpecifications.Sorted.ById(true));

            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId),
                AssetObjectSpecification.Sorted.ByName(true));

            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floor = await _floorRepository.FindSingleAsync(
                FloorSpecifications.ByIdAndAssetIdAndObjectId(floorId, assetId, assetObjectId, _userContext.BrokerId),
                FloorSpecifications.Sorted.ByOrder(true));

            if (floor == null)
                throw new NotFoundException($"Unable to find floor Id {floorId}");

            // Splits the number into exactly one of the two stored forms: "12" gives num 12 and
            // text null, while "12A" gives text "12A" and num null. A null Number fails TryParse,
            // so both stay null. A value beyond int range such as "99999999999" also fails and is
            // kept as text.
            int? num = null;
            string text = null;
            if (int.TryParse(request.Number, out var val))
                num = val;
            else
                text = request.Number;

            // The duplicate check matches on whichever form was set, so "12" and "12A" on the same
            // floor do not collide. A null result is treated the same as an empty one.
            var spaces = await _fullSpaceRepository.FindAsync(
                FullSpaceSpecifications.ByNumberAndFloor(text, num, floorId),
                FullSpaceSpecifications.Sorted.ById(true));

            if (spaces != null && spaces.Any())
                throw new AlreadyExistsException($"Space with same number already exists {request.Number} on the floor");

            // The request is mapped first and the fields below overwrite it, so the parent ids,
            // broker and number forms always come from the route values and lookups, never from
            // the mapped request.
            var space = _typeAdapter.Create<CreateSpaceRequest, FullSpace>(request);

            space.AssetId = assetId;
            space.AssetObjectId = assetObjectId;
            space.FloorId = floorId;
            // The broker id is taken from the loaded asset rather than from the user context.
            space.BrokerId = asset.BrokerId;
            space.TextNumber = text;
            space.NumericNumber = num;

            // The generated id is copied back onto the entity so that the log line, both events
            // and the returned DTO carry it.
            using (var context = _fullSpaceRepository.CreateContext())
            {
                int newId = await _fullSpaceRepository.InsertAsync(space, context);
                space.Id = newId;
            }

            Logger.LogInfo($"SpaceService: New space created {space}");

            // Events are published only after the insert returns; if the insert throws, nothing is
            // published.
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));
            _eventBus.Publish(new SpaceAvailabilityStatsChangedSinceSpaceCreatedEvent(space));

            return _typeAdapter.Create<FullSpace, SpaceDTO>(space);
        }

        /// <summary>
        /// Runs the same parent lookups as CreateAsync, then loads the space, checks for a number
        /// clash and only then checks permission on the loaded space. A caller without the update
        /// right can therefore still receive NotFound or AlreadyExists.
        /// </summary>
        public async Task<SpaceBaseDTO> UpdateAsync(int id, int assetId, int assetObjectId, int floorId,
            UpdateSpaceRequest request)
        {
            Logger.Debug($"SpaceService: Updating space async {request}" +
                        $", id={id}, assetId = {assetId}, assetObjectId={assetObjectId}, floorId={floorId}.");
            var asset =
                await _assetRepository
                    .FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId), AssetSpecifications.Sorted.ById(true));

            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var assetObject = await _assetObjectRepository.FindSingleAsync(
                AssetObjectSpecification.ByIdAndAssetId(assetObjectId, assetId, _userContext.BrokerId), AssetObjectSpecification.Sorted.ByName(true));

            if (assetObject == null)
                throw new NotFoundException($"Unable to find asset object Id {assetObjectId}");

            var floor = await _floorRepository.FindSingleAsync(
                FloorSpecifications.ByIdAndAssetIdAndObjectId(floorId, assetId, assetObjectId, _userContext.BrokerId),
                FloorSpecifications.Sorted.ByOrder(true));

            if (floor == null)
                throw new NotFoundException($"Unable to find floor Id {floorId}");

            // This query filters by space id and asset id only; the broker is enforced through the
            // asset lookup above.
            var space = await _spaceRepository.FindSingleAsync(FullSpaceSpecifications.ByIdAndAssetId(id, assetId),
                FullSpaceSpecifications.Sorted.ByNumber(true));

            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            int? num = null;
            string text = null;
            if (int.TryParse(request.Number, out var val))
                num = val;
            else
                text = request.Number;

            // This query excludes the space being updated, so saving a space with its own
            // unchanged number does not count as a clash.
            var spaceOnSameFloor = await _spaceRepository.FindSingleAsync(
                FullSpaceSpecifications.AnotherWithNumberAndFloor(id, text, num, floorId),
                FullSpaceSpecifications.Sorted.ById(true));

            if (spaceOnSameFloor != null)
                throw new AlreadyExistsException($"Space with same number already exists {request.Number} on the floor");

            _securityService.CanDo(Activities.SpaceAgg.UpdateSpace, space);

            // The adapter copies request fields onto the loaded entity, after which the ids,
            // broker, number forms and availability fields are set explicitly.
            _typeAdapter.Update(request, space);

            space.AssetId = assetId;
            space.AssetObjectId = assetObjectId;
            space.FloorId = floorId;
            space.BrokerId = asset.BrokerId;
            space.TextNumber = text;
            space.NumericNumber = num;

            space.IsAvailable = request.IsAvailable;
            space.AvailabilityDate = request.AvailabilityDate;
            space.InitialVacantSince = request.InitialVacantSince;

            using (var context = _spaceRepository.CreateContext())
            {
                await _spaceRepository.UpdateAsync(space, context);
            }

            Logger.LogInfo($"SpaceService: Space updated async {space}");
            // Only the asset change event is raised here; unlike CreateAsync and
            // UpdateBasicDataAsync, no availability statistics event is published.
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));

            return _typeAdapter.Create<Space, SpaceDTO>(space);
        }

        /// <summary>
        /// Deletes the space together with every contract linked to it. Contracts are removed
        /// first, then the space.
        /// </summary>
        public async Task DeleteAsync(int id, int assetId)
        {
            Logger.Debug($"SpaceService: Deleting space Id {id} async " +
                        $", assetId = {assetId}");
            var asset =
                await _assetRepository
                    .FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId), AssetSpecifications.Sorted.ById(true));

            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var space = await _spaceRepository.FindSingleAsync(FullSpaceSpecifications.ByIdAndAssetId(id, assetId),
                FullSpaceSpecifications.Sorted.ByNumber(true));

            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            _securityService.CanDo(Activities.SpaceAgg.DeleteSpace, space);

            // The context created by the space repository is passed to both repositories, so the
            // contract deletes and the space delete go through the same context.
            using (var context = _spaceRepository.CreateContext())
            {
                // The contract query itself does not receive the context, and null is passed for
                // sorting.
                var contracts = await _contractRepository.FindAsync(ContractSpecifications.BySpaceId(id), null);
                foreach (var item in contracts)
                {
                    await _contractRepository.DeleteAsync(item,context);
                }
                await _spaceRepository.DeleteAsync(space, context);
            }

            // Published after the context is disposed, and only when every delete succeeded.
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));
            Logger.LogInfo($"SpaceService: Space deleted with contracts async {space}");
        }

        /// <summary>
        /// The lookup here is not broker-scoped. Access is decided afterwards by ProcessEntity,
        /// which checks the read permission on the entity.
        /// </summary>
        public async Task<SpaceDTO> GetByIdAsync(int id, int assetId)
        {
            Logger.Debug($"SpaceService: Getting space by Id {id} async" +
                        $", assetId = {assetId}");

            var space = await _spaceRepository.FindSingleAsync(
                SpaceSpecifications.ByIdAndAssetId(id, assetId),
                SpaceSpecifications.Sorted.ByNumber(true));

            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            // The DTO is built before the permission check, but it is only returned if
            // ProcessEntity does not throw.
            var spaceDTO = _typeAdapter.Create<Space, SpaceDTO>(space);

            ProcessEntity(spaceDTO, space, id);
            return spaceDTO;
        }

        public async Task<FullSpaceDTO> GetFullByIdAsync(int id, int assetId)
        {
            Logger.Debug($"SpaceService: Getting full space by Id {id} async" +
                        $", assetId = {assetId}.");
            // The repository loads the joined space with its related data, localized by LocaleId.
            var space = await _fullSpaceRepository.GetFullByKeys(id, assetId, _userContext.LocaleId);
            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            // The null check above means the not-found branch inside ProcessJoinedEntity is not
            // reached from this call; its permission check still applies.
            return ProcessJoinedEntity<FullSpaceDTO>(space, id);
        }

        /// <summary>
        /// The three listing methods share one pattern: the asset is loaded by id without broker
        /// scoping, the list permission is checked against it, and then each space is filtered by
        /// its own read permission.
        /// </summary>
        public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetAsync(int assetId)
        {
            Logger.Debug($"SpaceService: Getting all spaces for asset Id {assetId} async");

            var asset = await _assetRepository.FindByIdAsync(assetId);
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            _securityService.CanDo(Activities.AssetAgg.ListSpaces, asset);

            // Sorted by number here, while the asset object and floor listings below pass null and
            // get the repository's default order.
            var spaces = await _spaceRepository.FindAsync(SpaceSpecifications.ByAssetId(assetId), SpaceSpecifications.Sorted.ByNumber(true));
            return ProcessEntities(spaces);
        }

        public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForAssetObjectAsync(int assetId, int assetObjectId)
        {
            Logger.Debug(
                $"SpaceService: Getting all spaces for asset object Id {assetObjectId}, asset Id {assetId} async");

            var asset = await _assetRepository.FindByIdAsync(assetId);
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            _securityService.CanDo(Activities.AssetAgg.ListSpaces, asset);

            var spaces = await _spaceRepository.FindAsync(
                SpaceSpecifications.ByAssetIdAndAssetObjectId(assetId, assetObjectId), null);

            return ProcessEntities(spaces);
        }

        public async Task<IEnumerable<SpaceBaseDTO>> GetSpacesForFloorAsync(int assetId, int assetObjectId, int floorId)
        {
            Logger.Debug(
                $"SpaceService: Getting all spaces for floor Id {floorId}, asset Id {assetId}, asset object Id {assetObjectId} async");

            var asset = await _assetRepository.FindByIdAsync(assetId);
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            _securityService.CanDo(Activities.AssetAgg.ListSpaces, asset);

            var spaces = await _spaceRepository.FindAsync(
                SpaceSpecifications.ByAssetIdAndAssetObjectIdAndFloorId(assetId, assetObjectId, floorId), null);
            return ProcessEntities(spaces);
        }

        /// <summary>
        /// Permission is checked at activity level; broker scoping is applied by passing BrokerId
        /// into the repository query. Enum criteria are sent as ints, and Status stays null when
        /// unset.
        /// </summary>
        public async Task<SpaceSearchResponse> FindByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria)
        {
            Logger.Debug($"SpaceService: Finding spaces by criteria {searchCriteria} async");
            _securityService.CanDo(Activities.AssetAgg.ListSpaces);

            var brokerId = _userContext.BrokerId;
            var spaces = await _fullSpaceRepository.FindByCriteriaAsync(
                searchCriteria.AssetIds, 
                brokerId, 
                (int)searchCriteria.Availability,
                (int?)searchCriteria.Status,
                searchCriteria.AreaFrom, 
                searchCriteria.AreaTo, 
                searchCriteria.AskingPriceFrom,
                searchCriteria.AskingPriceTo, 
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo, 
                searchCriteria.ContractExpirationDateFrom,
                searchCriteria.ContractExpirationDateTo, 
                searchCriteria.FloorFrom, 
                searchCriteria.FloorTo,
                searchCriteria.Towers, 
                searchCriteria.OfficeTypes, 
                searchCriteria.Cities, 
                searchCriteria.Markets, _userContext.LocaleId, 
                searchCriteria.SortBy,
                searchCriteria.SortDirection, 
                searchCriteria.PageNumber, 
                searchCriteria.PageSize);

            // Only Items is filled. Spaces the caller may not read are removed after the
            // repository has applied PageNumber and PageSize, so a page can hold fewer items than
            // PageSize.
            return new SpaceSearchResponse()
            {
                Items = ProcessJoinedEntities(spaces)
            };
        }

        /// <summary>
        /// Unlike UpdateAsync, no asset, asset object or floor lookup is made; the space is found
        /// by the request's id and asset id alone.
        /// </summary>
        public async Task<SpaceBaseDTO> UpdateBasicDataAsync(UpdateSpaceBasicDataRequest request)
        {
            Logger.Debug($"SpaceService: Updating space basic data async {request}");
            var space = await _spaceRepository.FindSingleAsync(FullSpaceSpecifications.ByIdAndAssetId(request.Id, request.AssetId),
                FullSpaceSpecifications.Sorted.ByNumber(true));
            if (space == null)
                throw new NotFoundException($"Unable to find space Id {request.Id}");

            _securityService.CanDo(Activities.SpaceAgg.UpdateSpace, space);

            // The previous area and availability are captured before they are overwritten so the
            // statistics event can carry both old and new values.
            var oldSize = space.RentableArea;
            var oldAvailable = space.IsAvailable;

            space.Type = request.Type;
            space.MinAskingPrice = request.MinAskingPrice;
            space.RentableArea = request.RentableArea;
            space.MaxAskingPrice = request.MaxAskingPrice;
            space.IsAvailable = request.IsAvailable;
            space.AvailabilityDate = request.AvailabilityDate;
            space.InitialVacantSince = request.InitialVacantSince;

            using (var context = _spaceRepository.CreateContext())
            {
                await _spaceRepository.UpdateAsync(space, context);
            }

            Logger.LogInfo($"SpaceService: Space updated basic data async {space}");
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));
            // Archived spaces still raise the asset change event but are kept out of availability
            // statistics.
            if (!space.IsArchived)
            {
                _eventBus.Publish(
                    new SpaceAvailabilityStatsChangedSinceSpaceAreaUpdatedEvent(space,
                        oldSize,
                        space.RentableArea,
                        oldAvailable,
                        request.IsAvailable));
            }
            

            return _typeAdapter.Create<Space, SpaceBaseDTO>(space);
        }

        /// <summary>
        /// Only a subset of the criteria reaches the repository; status, cities, markets, locale,
        /// sorting and paging are not passed.
        /// </summary>
        public async Task<SpaceStatsDTO> GetStatsByCriteriaAsync(SpaceSearchCriteriaRequest searchCriteria)
        {
            Logger.Debug($"SpaceService: Getting spaces stats by criteria {searchCriteria} async");
            _securityService.CanDo(Activities.AssetAgg.ListSpaces);

            var brokerId = _userContext.BrokerId;
            var stats = await _fullSpaceRepository.GetSpaceStatsByCriteriaAsync(
                searchCriteria.AssetIds,
                brokerId,
                (int)searchCriteria.Availability,
                searchCriteria.AreaFrom,
                searchCriteria.AreaTo,
                searchCriteria.AskingPriceFrom,
                searchCriteria.AskingPriceTo,
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo,
                searchCriteria.ContractExpirationDateFrom,
                searchCriteria.ContractExpirationDateTo,
                searchCriteria.FloorFrom,
                searchCriteria.FloorTo,
                searchCriteria.Towers,
                searchCriteria.OfficeTypes);

            return _typeAdapter.Create<SpaceStats, SpaceStatsDTO>(stats);
        }

        public async Task<IEnumerable<SpaceDTO>> GetAvailableSpaces(int assetId, int assetObjectId, int[] spaceTypes)
        {
            Logger.Debug($"SpaceService: Getting spaces available for asset: {assetId}, assetObjectId: {assetObjectId}");

            // The third argument to ById is set to false here, unlike the other asset lookups in
            // this class.
            var asset = await _assetRepository.FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId, false), AssetSpecifications.Sorted.ById(true));
            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            _securityService.CanDo(Activities.AssetAgg.ListSpaces, asset);

            var spaces = await _spaceRepository.GetAvailableSpaces(_userContext.BrokerId, assetId, assetObjectId, spaceTypes);

            // The whole collection is mapped at once. No per-space read check is applied, unlike
            // the listing methods that go through ProcessEntities.
            return _typeAdapter.Create<IEnumerable<Space>, IEnumerable<SpaceDTO>>(spaces);
        }

        /// <summary>
        /// Passes the same filters as the search, including status, cities, markets and locale, but
        /// no sorting or paging. It queries the space repository rather than the full-space one.
        /// </summary>
        public async Task<SpaceStatisticDTO> GetSpaceStatsAsync(SpaceSearchCriteriaRequest searchCriteria)
        {
            Logger.Debug($"SpaceService: Getting space stats by criteria {searchCriteria} async");
            _securityService.CanDo(Activities.AssetAgg.ListSpaces);

            var brokerId = _userContext.BrokerId;
            var statistic = await _spaceRepository.GetSpaceStatsAsync(
                searchCriteria.AssetIds,
                brokerId,
                (int)searchCriteria.Availability,
                (int?)searchCriteria.Status,
                searchCriteria.AreaFrom,
                searchCriteria.AreaTo,
                searchCriteria.AskingPriceFrom,
                searchCriteria.AskingPriceTo,
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo,
                searchCriteria.ContractExpirationDateFrom,
                searchCriteria.ContractExpirationDateTo,
                searchCriteria.FloorFrom,
                searchCriteria.FloorTo,
                searchCriteria.Towers,
                searchCriteria.OfficeTypes,
                searchCriteria.Cities,
                searchCriteria.Markets,
                _userContext.LocaleId);

            return _typeAdapter.Create<SpaceStatistic, SpaceStatisticDTO>(statistic);
        }

        /// <summary>
        /// Order of checks: parents, space, permission, already-archived flag, then linked deals
        /// and contracts. Only when all pass is the flag set, saved and announced.
        /// </summary>
        public async Task<SpaceBaseDTO> Archive(int assetId, int id)
        {
            Logger.Debug($"SpaceService: Archiving space async " +
                        $", id={id}, assetId = {assetId}.");

            var asset = await _assetRepository
                    .FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId), AssetSpecifications.Sorted.ById(true));

            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var space = await _spaceRepository.FindSingleAsync(FullSpaceSpecifications.ByIdAndAssetId(id, assetId),
                FullSpaceSpecifications.Sorted.ByNumber(true));

            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            _securityService.CanDo(Activities.SpaceAgg.ArchiveSpace, space);
            if (space.IsArchived)
                throw new BadRequestException("Space already archived");

            // For example, a space with one linked deal gives Result false, and the request fails
            // with BadRequestException before anything is written.
            var validateResponse = await CheckRequirementsForArchiving(assetId, id);
            if (!validateResponse.Result)
            {
                throw new BadRequestException($"Space cannot be archived because it has Deals or Contracts associated with it.");
            }

            space.IsArchived = true;

            using (var context = _spaceRepository.CreateContext())
            {
                await _spaceRepository.UpdateAsync(space, context);
            }

            Logger.LogInfo($"SpaceService: Space updated async {space}");
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));
            _eventBus.Publish(new SpaceAvailabilityStatsChangedSinceSpaceArchivedEvent(space));

            return _typeAdapter.Create<Space, SpaceBaseDTO>(space);
        }

        /// <summary>
        /// Uses the same ArchiveSpace permission as Archive. No deal or contract check is made when
        /// restoring a space.
        /// </summary>
        public async Task<SpaceBaseDTO> UnArchive(int assetId, int id)
        {
            Logger.Debug($"SpaceService: Unarchiving space async " +
                $", id={id}, assetId = {assetId}.");

            var asset = await _assetRepository
                    .FindSingleAsync(AssetSpecifications.ById(assetId, _userContext.BrokerId), AssetSpecifications.Sorted.ById(true));

            if (asset == null)
                throw new NotFoundException($"Unable to find asset Id {assetId}");

            var space = await _spaceRepository.FindSingleAsync(FullSpaceSpecifications.ByIdAndAssetId(id, assetId),
                FullSpaceSpecifications.Sorted.ByNumber(true));

            if (space == null)
                throw new NotFoundException($"Unable to find space Id {id}");

            _securityService.CanDo(Activities.SpaceAgg.ArchiveSpace, space);
            if (!space.IsArchived)
                throw new BadRequestException("Space already unarchived");

            space.IsArchived = false;

            using (var context = _spaceRepository.CreateContext())
            {
                await _spaceRepository.UpdateAsync(space, context);
            }

            Logger.LogInfo($"SpaceService: Space updated async {space}");
            _eventBus.Publish(new AssetChangedEvent(space.AssetId));
            _eventBus.Publish(new SpaceAvailabilityStatsChangedSinceSpaceRestoredEvent(space));

            return _typeAdapter.Create<Space, SpaceBaseDTO>(space);
        }

        /// <summary>
        /// Public as well as used by Archive. Deals are looked up first, scoped by broker and
        /// asset; contracts are queried only when there are no deals. Any match from either source
        /// gives Result false.
        /// </summary>
        public async Task<SpaceRequirentsValidationResponse> CheckRequirementsForArchiving(int assetId, int id)
        {
            var dealIds = await _dealRepository.GetDealIdsBySpaceId(_userContext.BrokerId, assetId, id);

            if (dealIds.Any())
            {
                return new SpaceRequirentsValidationResponse()
                {
                    Result = false
                };
            }

            // Contracts are looked up by space id only.
            var contracts = await _contractRepository.GetContractsBySpaceId(id);

            if (contracts.Any())
            {
                return new SpaceRequirentsValidationResponse()
                {
                    Result = false
                };
            }

            return new SpaceRequirentsValidationResponse()
            {
                Result = true
            };
        }

        /// <summary>
        /// ToList forces the read check to run once for each space at call time. Spaces that are
        /// denied map to null and are removed, so the caller sees a shorter list rather than an
        /// error.
        /// </summary>
        private IEnumerable<SpaceBaseDTO> ProcessEntities(IEnumerable<Space> spaces)
        {
            return spaces.Select(space =>
            {
                if (!_securityService.TryCanDo(Activities.SpaceAgg.ReadSpace, space))
                    return null;

                return _typeAdapter.Create<Space, SpaceBaseDTO>(space);
            }).Where(processed => processed != null).ToList();
        }

        /// <summary>
        /// Passes throwExceptions false, so null or unreadable spaces become null and are filtered
        /// out instead of failing the whole search.
        /// </summary>
        private IEnumerable<SpaceSearchItemDTO> ProcessJoinedEntities(IEnumerable<FullSpace> spaces)
        {
            return spaces.Select(space =>
                {
                    return ProcessJoinedEntity<SpaceSearchItemDTO>(space, space.Id, false);
                }).Where(processed => processed != null)
                .ToList();
        }
        /// <summary>
        /// In throwing mode a null space raises NotFoundException and a denied read goes through
        /// CanDo. In non-throwing mode both cases return null. The result is then enriched in place
        /// with contract, vacancy, name and number data.
        /// </summary>
        private T ProcessJoinedEntity<T>(FullSpace space, int spaceId, bool throwExceptions = true)
            where T : SpaceSearchItemDTO
        {
            if (space == null)
            {
                if (throwExceptions)
                    throw new NotFoundException($"Unable to find space Id {spaceId}");
                return null;
            }

            T spaceDTO;

            if (throwExceptions)
            {
                _securityService.CanDo(Activities.SpaceAgg.ReadSpace, space);
            
                spaceDTO = _typeAdapter.Create<FullSpace, T>(space);
            }
            else
            {
                if (!_securityService.TryCanDo(Activities.SpaceAgg.ReadSpace, space))
                    return null;
                spaceDTO = _typeAdapter.Create<FullSpace, T>(space);
            }

            // The cast succeeds only when the mapped object is a FullSpaceDTO, which happens when
            // this is called from GetFullByIdAsync.
            var fullSpaceDto = spaceDTO as FullSpaceDTO;

            // Copies the current contract's rent per meter, dates and client name onto the DTO's
            // Contract object. For full DTOs, ProcessContract then fills in that contract's
            // remaining fields.
            if (space.Contract != null)
            {
                spaceDTO.Contract.InPlaceRent = space.Contract.SpaceMonthlyRentCostPerMeter;
                spaceDTO.Contract.EndsAt = space.Contract.MasterContract.EndsAt;
                spaceDTO.Contract.StartsAt = space.Contract.MasterContract.StartsAt;
                spaceDTO.Contract.TenantName = space.Contract.MasterContract.Client.Name;

                if (fullSpaceDto != null)
                {
                    ProcessContract(space.Contract, fullSpaceDto.Contract);
                }
            }

            if (space.Contracts != null)
            {
                // Contracts without a master contract are skipped. A contract that has started and
                // not yet ended falls into neither list. Both lists are lazy queries, so
                // DateTime.UtcNow is read again and new SpaceContractDTOs are created each time
                // they are enumerated.
                spaceDTO.ExpiredContracts = space.Contracts
                    .Where(t => t.MasterContract != null && t.MasterContract.EndsAt < DateTime.UtcNow)
                    .Select(t =>
                    {
                        return ProcessContract(t, new SpaceContractDTO());
                    });

                spaceDTO.IncomingContracts = space.Contracts
                    .Where(t => t.MasterContract != null && t.MasterContract.StartsAt > DateTime.UtcNow)
                    .Select(t =>
                    {
                        return ProcessContract(t, new SpaceContractDTO());
                    });
            }

            // Must run after the lists above are assigned, because the calculation reads
            // ExpiredContracts.
            spaceDTO.DaysVacant = CalculateVacantDays(spaceDTO);

            if (space.Floor != null)
                spaceDTO.FloorName = space.Floor.Number;
            if (space.AssetObject != null)
                spaceDTO.TowerName = space.AssetObject.Name;
            if (space.Asset != null)
                spaceDTO.AssetName = space.Asset.Name;

            // Rebuilds the single display number from the split storage: NumericNumber 12 gives
            // "12"; otherwise TextNumber is used as it is.
            spaceDTO.Number = space.NumericNumber.HasValue ? space.NumericNumber.Value.ToString() : space.TextNumber;

            return spaceDTO;
        }

        /// <summary>
        /// Only enforces the read permission; the DTO is never changed. In throwing mode, a null
        /// DTO raises NotFoundException and otherwise CanDo is called on the entity. In
        /// non-throwing mode the TryCanDo result is discarded.
        /// </summary>
        private void ProcessEntity(SpaceBaseDTO spaceDTO, Space space, int spaceId, bool throwExceptions = true)
        {
            if (spaceDTO == null)
            {
                if (throwExceptions)
                    throw new NotFoundException($"Unable to find space Id {spaceId}");
                return;
            }

            if (throwExceptions)
            {
                _securityService.CanDo(Activities.SpaceAgg.ReadSpace, space);
            }
            else
            {
                _securityService.TryCanDo(Activities.SpaceAgg.ReadSpace, space);
            }
        }

        /// <summary>
        /// Fills the given DTO and returns it, so it can be used directly inside Select. Net rent
        /// is rent per meter times area, for example 20 × 150 = 3000. The tenant name falls back to
        /// the client's full name when ShortName is null.
        /// </summary>
        private SpaceContractDTO ProcessContract(Contract contract, SpaceContractDTO dto)
        {
            dto.Id = contract.Id;
            dto.TenantName = contract.MasterContract.Client.ShortName ?? contract.MasterContract.Client.Name;
            dto.NetRent = contract.SpaceMonthlyRentCostPerMeter * contract.RentableArea;
            dto.IndustryId = contract.MasterContract.Client.IndustryId;
            dto.StartsAt = contract.MasterContract.StartsAt;
            dto.MasterContractId = contract.MasterContract.Id;
            dto.InPlaceRent = contract.SpaceMonthlyRentCostPerMeter;
            dto.EndsAt = contract.MasterContract.EndsAt;
            dto.RentableArea = contract.RentableArea;

            return dto;
        }

        /// <summary>
        /// Returns null while a current contract exists. Otherwise it counts whole days since the
        /// latest expired contract ended, or, failing that, since InitialVacantSince. It returns
        /// null when neither date gives a past point in time.
        /// </summary>
        private static int? CalculateVacantDays(SpaceSearchItemDTO spaceDTO)
        {
            if (spaceDTO.Contract != null)
            {
                return null;
            }

            // Today at midnight UTC, so time of day is dropped only on this side. A contract that
            // ended yesterday at 18:00 gives a 6-hour difference, and Days returns 0.
            var currentDate = DateTime.UtcNow.Date;
            // In a descending sort, null EndsAt values come last, so a dated contract is picked
            // whenever one exists.
            var lastExpiredContract = spaceDTO.ExpiredContracts
                .OrderByDescending(elem => elem.EndsAt)
                .FirstOrDefault();

            if (lastExpiredContract != null && lastExpiredContract.EndsAt != null)
            {
                return (currentDate - lastExpiredContract.EndsAt.Value).Days;
            }

            // Compared with the current time rather than with currentDate. A value earlier today
            // passes, and the negative part-day difference below then gives 0 days.
            if (spaceDTO.InitialVacantSince == null || spaceDTO.InitialVacantSince >= DateTime.UtcNow)
            {
                return null;
            }
            return (currentDate - spaceDTO.InitialVacantSince.Value).Days;
        }
    }
}
