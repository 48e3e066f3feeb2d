/*
 * Leasing contracts are created, read, searched and summarized here, with each call scoped to the
 * current user's broker and checked against the security service. Creation first validates every
 * requested space and the optional deal outside any transaction. It then writes the master
 * contract, the per-space contracts, the space updates and the executed-deal records inside one
 * read-committed unit of work. Events are published on the bus only after that unit of work has
 * saved. Read paths query the repositories, map the entities through the type adapter, and derive
 * a contract state from the start and end dates against local now.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.AssetObjectAgg;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.ExecutedDealAgg;
using Melvanex.Application.DTO.FloorAgg;
using Melvanex.Application.DTO.IndustryStatsAgg;
using Melvanex.Application.DTO.MasterContractAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.Services.Client;
using Melvanex.Application.Services.Deal;
using Melvanex.Application.Services.MasterContract;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.AssetAgg;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.ContractAgg;
using Melvanex.DataAccess.Repositories.ContractCommentAgg;
using Melvanex.DataAccess.Repositories.ExecutedDealAgg;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.DataAccess.Repositories.SpaceAgg;
using Melvanex.Domain.Aggregates.AssetAgg;
using Melvanex.Domain.Aggregates.AssetObjectAgg;
using Melvanex.Domain.Aggregates.ContractAgg;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.ExecutedDealAgg;
using Melvanex.Domain.Aggregates.FloorAgg;
using Melvanex.Domain.Aggregates.IndustryStatsAgg;
using Melvanex.Domain.Aggregates.MasterContractAgg;
using Melvanex.Domain.Aggregates.SpaceAgg;
using Melvanex.Domain.Events;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Events.Contract;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Events.SpaceAvailabilityStats;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Contract
{
    using Floor = Melvanex.Domain.Aggregates.FloorAgg.Floor;
    using AssetObject = Melvanex.Domain.Aggregates.AssetObjectAgg.AssetObject;

    public class ContractService : IContractService
    {
        /// <summary>
        /// A single logger is shared by every instance.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IContractRepository _contractRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IAssetRepository _assetRepository;
        private readonly IFullSpaceRepository _fullSpaceRepository;
        /// <summary>
        /// Supplies the broker, user and locale ids that scope every query and stamp new records.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IMasterContractRepository _masterContractRepository;
        private readonly IMasterContractService _masterContractService;
        private readonly IClientService _clientService;
        private readonly IContractCommentRepository _commentRepository;
        private readonly ISpaceRepository _spaceRepository;
        private readonly IDealRepository _dealRepository;
        private readonly IEventBus _eventBus;
        private readonly IDealService _dealService;
        private readonly IExecutedMasterContractRepository _executedMasterContractRepository;
        private readonly IExecutedContractRepository _executedContractRepository;

        /// <summary>
        /// Only stores the injected dependencies, and nothing is validated here. Each service
        /// method reads these fields and never replaces them.
        /// </summary>
        public ContractService(ISecurityService securityService, IContractRepository contractRepository, IClientRepository clientRepository, IFullSpaceRepository fullSpaceRepository, ISpaceRepository spaceRepository, IAssetRepository assetRepository, IUserContext<int> userContext, ITypeAdapter typeAdapter, IMasterContractService masterContractService, IMasterContractRepository masterContractRepository, IClientService clientService, IContractCommentRepository commentRepository, IDealRepository dealRepository, IEventBus eventBus, IDealService dealService, IExecutedMasterContractRepository executedMasterContractRepository, IExecutedContractRepository executedContractRepository)
        {
            _securityService = securityService;
            _contractRepository = contractRepository;
            _clientRepository = clientRepository;
            _fullSpaceRepository = fullSpaceRepository;
            _assetRepository = assetRepository;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _masterContractService = masterContractService;
            _masterContractRepository = masterContractRepository;
            _clientService = clientService;
            _commentRepository = commentRepository;
            _eventBus = eventBus;
            _spaceRepository = spaceRepository;
            _dealRepository = dealRepository;
            _dealService = dealService;
            _executedMasterContractRepository = executedMasterContractRepository;
            _executedContractRepository = executedContractRepository;
        }

        /*
         * Creates new lease (Master)Contract with a Contract for every space.
         * If a deal is given, it is set to the leased stage and the contract is stored as executed entity as well.
         */
        public async Task<MasterContractDTO> CreateAsync(CreateContractRequest request)
        {

            // Interpolating the request relies on its ToString for the logged content.
            Logger.Debug($"ContractService: Creating new contract async {request}");

            // Whatever broker id the caller sent is overwritten with the current user's broker, so
            // a request cannot create contracts for another broker.
            request.BrokerId = _userContext.BrokerId.Value;

            // Duplicates are rejected up front, which lets the later Single lookup find exactly
            // one loaded space per request entry. For example, ids [5, 7, 5] give a count of 3
            // against 2 distinct ids, so the request fails.
            var ids = request.Spaces.Select(s => s.SpaceId).ToList();
            if (ids.Count != ids.Distinct().Count())
            {
                throw new BadRequestException("There are duplicate spaces in request");
            }

            // Loaded spaces are kept so the transaction below can update the same entities without
            // reading them again.
            var spaces = new List<Domain.Aggregates.SpaceAgg.Space>();
            var unavailableSpaces = new List<Domain.Aggregates.SpaceAgg.Space>();
            foreach (var space in request.Spaces)
            {
                var entity = await _spaceRepository.FindByIdAsync(space.SpaceId);
                spaces.Add(entity);
                // Disabled spaces, or spaces that only become available after the start date, stop
                // the whole request at the first one found. Lease overlaps are instead collected
                // so that all conflicting units can be reported together.
                if (!entity.IsAvailable || entity.AvailabilityDate > request.StartsAt)
                    throw new BadRequestException($"Space {space.SpaceId} is not available at given date");

                // The vacancy check covers the requested start-to-end range for this broker. The
                // null argument is passed through unchanged to the repository.
                if (!await _spaceRepository.IsSpaceVacant(entity.Id, request.StartsAt, request.EndsAt, null, _userContext.BrokerId))
                    unavailableSpaces.Add(entity);
            }

            // Each conflicting unit is listed with its number in angle brackets. For example, two
            // conflicts give "<101>, <102>" in the message.
            if (unavailableSpaces.Count > 0)
                throw new AlreadyExistsException("Unable to create new lease contract because there are already active leases for unit(s): " +
                                                 $"{string.Join(", ", unavailableSpaces.Select(elem => $"<{elem.GetNumber()}>"))} for specified dates.");

            // Permission is checked per space after the availability checks and before anything is
            // written. A denial here leaves the database untouched.
            foreach (var space in spaces)
            {
                _securityService.CanDo(Activities.MasterContractAgg.CreateContract, space);
            }


            // The deal stays null when no DealId is given, which skips all deal and
            // executed-contract work inside the transaction.
            Domain.Aggregates.DealAgg.Deal deal = null;
            if (request.DealId != null)
            {
                deal = _dealRepository.FindById(request.DealId.Value);

                if (deal == null)
                    throw new NotFoundException($"Unable to find deal Id {request.DealId}");
                // Moving a deal to Leased needs the SetStage permission on that deal, in addition
                // to the contract creation rights.
                _securityService.CanDo(Activities.DealAgg.SetStage, deal);

                // if deal is in leased or has been deleted we can not set new contract
                if (deal.DealStageId == (int)DealStages.Leased || deal.IsDeleted)
                    throw new BadRequestException("Deal Stage can not be changed.");
            }

            // From here on, every insert and update goes through this one context, so the unit of
            // work can commit them together.
            using (var context = _contractRepository.CreateContext())
            {
                using (var unitOfWork = context.CreateUnitOfWork(IsolationLevel.ReadCommitted))
                {
                    var masterContract = _typeAdapter.Create<CreateContractRequest, Domain.Aggregates.MasterContractAgg.MasterContract>(request);
                    // The generated id is written back at once because the deal, the executed
                    // master contract and every space contract below reference it.
                    masterContract.Id = await _masterContractRepository.InsertAsync(masterContract, context);

                    // now we need to set deal to executed stage
                    ExecutedMasterContract executedMasterContract = null;
                    DealStageChangedEvent dealStageChangedEvent = null;
                    if (deal != null)
                    {
                        // The previous stage is captured before it is overwritten, because both
                        // FillDealsStages and the stage-changed event need the old value.
                        var oldStageId = deal.DealStageId;
                        // One timestamp is shared, so the deal and its executed master contract
                        // carry the same execution time.
                        var datetimeNow = DateTime.UtcNow;

                        deal.MasterContractId = masterContract.Id;
                        deal.DealStageId = (int)DealStages.Leased;
                        deal.DateExecuted = datetimeNow;
                        _dealService.FillDealsStages(deal, (DealStages)oldStageId);
                        await _dealRepository.UpdateAsync(deal, context);

                        // This event is published only after SaveChanges has committed.
                        dealStageChangedEvent = new DealStageChangedEvent(oldStageId, deal.DealStageId, deal.Id, _userContext.UserId);

                        // The executed copy is mapped from the master contract.
                        executedMasterContract = _typeAdapter.Create<Domain.Aggregates.MasterContractAgg.MasterContract, ExecutedMasterContract>(masterContract);
                        // The id copied by the mapping is cleared so the insert creates a new row,
                        // and the id the insert returns replaces it.
                        executedMasterContract.Id = 0;
                        executedMasterContract.DealId = deal.Id;
                        executedMasterContract.MasterContractId = masterContract.Id;
                        executedMasterContract.DateExecuted = datetimeNow;
                        executedMasterContract.Id = await _executedMasterContractRepository.InsertAsync(executedMasterContract, context);
                    }

                    foreach (var space in request.Spaces)
                    {
                        // Each requested space becomes its own contract row under the new master
                        // contract. The in-place rent from the request is stored as the monthly
                        // rent cost per meter.
                        var contract = _typeAdapter.Create<ContractSpaceDetailsDTO, Domain.Aggregates.ContractAgg.Contract>(space);
                        contract.MasterContractId = masterContract.Id;
                        contract.BrokerId = _userContext.BrokerId;
                        contract.SpaceMonthlyRentCostPerMeter = space.InPlaceRent;

                        await _contractRepository.InsertAsync(contract, context);

                        // Returns the entity loaded during validation. Duplicate ids were already
                        // rejected, so exactly one entity matches.
                        var entity = spaces.Single(s => s.Id == space.SpaceId);

                        // A space is marked leased only when the lease has no end or ends after
                        // today. For example, a lease ending yesterday leaves the space's
                        // availability flags as they were. The space is still passed to
                        // UpdateAsync in either case.
                        if (masterContract.EndsAt == null || masterContract.EndsAt > DateTime.Today)
                        {
                            entity.IsAvailable = false;
                            entity.AvailabilityDate = null;
                        }
                        await _spaceRepository.UpdateAsync(entity, context);

                        if (executedMasterContract != null)
                        {
                            // Executed rows exist only when a deal was given. They link the
                            // executed master contract to the contract id assigned by the insert
                            // above.
                            var executedContract = _typeAdapter.Create<ContractSpaceDetailsDTO, ExecutedContract>(space);
                            executedContract.ExecutedMasterContractId = executedMasterContract.Id;
                            executedContract.ContractId = contract.Id;
                            await _executedContractRepository.InsertAsync(executedContract, context);
                        }
                    }

                    // All database work becomes visible together at this point. An exception
                    // before this line leaves nothing committed.
                    unitOfWork.SaveChanges();

                    if (dealStageChangedEvent != null)
                        _eventBus.Publish(dealStageChangedEvent);

                    // One availability-stats event is published per space, each carrying a single
                    // (AssetId, BrokerId) pair, so spaces in the same asset produce repeated pairs
                    // across events.
                    foreach (var space in spaces)
                    {
                        var contractStatsChanged = new SpaceAvailabilityStatsChangedEvent();
                        contractStatsChanged.Ids.Add(new Tuple<int, int>(space.AssetId, space.BrokerId));
                        _eventBus.Publish(contractStatsChanged);
                    }

                    Logger.LogInfo($"ContractService: New contract created {masterContract.Id} async " + masterContract);

                    // Asset ids are read after the commit, from the stored contracts. For each
                    // asset id, an AssetChangedEvent is published followed by a
                    // ContractChangedEvent for this master contract.
                    var assetIds = await _masterContractRepository.GetAssetIdByMasterContractId(masterContract.Id);
                    foreach (var assetId in assetIds)
                    {
                        _eventBus.Publish(new AssetChangedEvent(assetId));
                        _eventBus.Publish(new ContractChangedEvent(masterContract.Id));
                    }
                    // The returned DTO is mapped from the master contract entity whose id was set
                    // by the insert.
                    return _typeAdapter.Create<Domain.Aggregates.MasterContractAgg.MasterContract, MasterContractDTO>(masterContract);
                }
            }
        }

        public async Task<ContractDTO> GetAsync(int contractId)
        {
            Logger.Debug($"ContractService: Getting Contract Id {contractId} async");
            // The broker id is part of the specification, so a contract belonging to another
            // broker comes back as null and ends as NotFound.
            var contract = await _contractRepository.FindSingleAsync(
                ContractSpecifications.ById(contractId, _userContext.BrokerId),
                ContractSpecifications.Sorted.ById());
            return ProcessEntity(contract, contractId);
        }

        public async Task<ContractFullDTO> GetFullAsync(int contractId)
        {
            Logger.Debug($"ContractService: Getting Contract Id {contractId} async");

            // The full contract is loaded with locale-specific data, using the current user's
            // locale id.
            var contract = await _contractRepository.GetFullContractById(contractId, _userContext.LocaleId);

            var fullContractDTO = _typeAdapter.Create<ContractExt, ContractFullDTO>(contract);
            // A null mapping result, presumably from a missing contract, returns null before the
            // permission check runs.
            if (fullContractDTO == null)
                return null;

            // Status uses local time. A start after now gives InComing. A start at or before now
            // with no end date, or an end at or after now, gives InPlace. Anything else gives
            // Expired.
            fullContractDTO.Status = fullContractDTO.LeaseStartDate > DateTime.Now ? ContractStateDTO.InComing
                : fullContractDTO.LeaseStartDate <= DateTime.Now && (fullContractDTO.LeaseEndDate == null || fullContractDTO.LeaseEndDate.Value >= DateTime.Now) ? ContractStateDTO.InPlace
                : ContractStateDTO.Expired;

            // The permission is checked against the entity only after the DTO and its status are
            // built. A denial still prevents any of that data from being returned.
            _securityService.CanDo(Activities.ContractAgg.ReadContract, contract);

            // Only the contract-id filter is set here: the asset, price and type filters are null
            // or empty. The query therefore returns just this contract's spaces for the broker.
            var spaces = await _contractRepository.FindSpacesWithinContractByCriteriaAsync(null, _userContext.BrokerId, null, null, new int[0], new int[0], new int[0], new[] { fullContractDTO.Id });
            fullContractDTO.Spaces = spaces.Select(s => CreateContractSpaceDTO(s));

            // Attachments are ordered by descending id, so the highest id comes first.
            fullContractDTO.Attachments = (await _masterContractService.GetAttachments(contractId)).OrderByDescending(t => t.Id);

            // The same space list feeds both the space DTOs and the renewal options.
            fullContractDTO.RenewallOptions = CreateRenewalOptions(contract, spaces);

            var client = await _clientService.GetFullClientAsync(fullContractDTO.ClientId);
            fullContractDTO.Client = _typeAdapter.Create<ClientFullDTO, ClientDTO>(client);
            // Ordering by the IsMain flag in descending order puts the main representative first,
            // because true sorts above false.
            fullContractDTO.Representatives = client.Representatives.OrderByDescending(r => r.IsMain);

            return fullContractDTO;
        }

        /// <summary>
        /// Serves two modes. In strict mode a missing contract raises NotFound and a denied read
        /// raises through CanDo. In lenient mode both cases return null, so callers can filter
        /// silently.
        /// </summary>
        private ContractDTO ProcessEntity(Domain.Aggregates.ContractAgg.Contract contract, int contractId, bool throwExceptions = true)
        {
            if (contract == null)
            {
                if (throwExceptions)
                    throw new NotFoundException($"Unable to find contract Id {contractId}");
                return null;
            }
            if (throwExceptions)
            {
                _securityService.CanDo(Activities.ContractAgg.ReadContract, contract);
                return _typeAdapter.Create<Domain.Aggregates.ContractAgg.Contract, ContractDTO>(contract);
            }
            if (_securityService.TryCanDo(Activities.ContractAgg.ReadContract, contract))
            {
                return _typeAdapter.Create<Domain.Aggregates.ContractAgg.Contract, ContractDTO>(contract);
            }

            return null;
        }

        public async Task<ContractSearchResultDTO> FindByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria)
        {
            Logger.Debug($"ContractService: Finding contract by criteria {searchCriteria} async");
            // This is a list-level permission with no entity. Read rights for each contract are
            // checked later, when the results are joined.
            _securityService.CanDo(Activities.ContractAgg.ListContracts);
            var brokerId = _userContext.BrokerId;

            // Returns one page of master contracts that match every filter, sorted as requested.
            var contracts = await _contractRepository.FindByCriteriaAsync(
                searchCriteria.AssetIds,
                brokerId,
                (int)searchCriteria.Status,
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo,
                searchCriteria.ExpiresFrom,
                searchCriteria.ExpiresTo,
                searchCriteria.StartsFrom,
                searchCriteria.StartsTo,
                searchCriteria.Name,
                searchCriteria.Towers,
                searchCriteria.OfficeTypes,
                searchCriteria.Industires,
                searchCriteria.Cities,
                searchCriteria.Markets,
                searchCriteria.SortBy,
                searchCriteria.SortDirection,
                searchCriteria.PageNumber,
                searchCriteria.PageSize);

            // The space query reuses only the asset, price, tower, office-type and industry
            // filters. It is restricted to the ids of the page just fetched, so only spaces of
            // those contracts load.
            var spaces = await _contractRepository.FindSpacesWithinContractByCriteriaAsync(
                searchCriteria.AssetIds,
                brokerId,
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo,
                searchCriteria.Towers,
                searchCriteria.OfficeTypes,
                searchCriteria.Industires,
                contracts.Select(c => c.Id).ToArray()
            );

            // Because unreadable contracts are dropped, a page can hold fewer items than PageSize.
            return new ContractSearchResultDTO
            {
                Items = ProcessJoinedEntities(contracts, spaces)
            };
        }

        public async Task<ContractStatsDTO> GetStatsByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria)
        {
            Logger.Debug($"ContractService: Getting contract's stats by criteria {searchCriteria} async");
            _securityService.CanDo(Activities.ContractAgg.GetStats);

            // The filter set here leaves out the cities, markets, sorting and paging fields. The
            // stats therefore cover every contract matching the remaining filters, not one page.
            var stats = await _contractRepository.GetContractStatsByCriteriaAsync(
                searchCriteria.AssetIds,
                _userContext.BrokerId,
                (int)searchCriteria.Status,
                searchCriteria.InPlacePriceFrom,
                searchCriteria.InPlacePriceTo,
                searchCriteria.ExpiresFrom,
                searchCriteria.ExpiresTo,
                searchCriteria.StartsFrom,
                searchCriteria.StartsTo,
                searchCriteria.Name,
                searchCriteria.Towers,
                searchCriteria.OfficeTypes,
                searchCriteria.Industires
            );
            return _typeAdapter.Create<ContractStats, ContractStatsDTO>(stats);
        }

        public async Task<ContractDTO> UpdateSpaceContractAsync(UpdateSpaceContractRequest request)
        {
            Logger.Debug($"ContractService: Updating Space Contract Details {request} async");

            // The contract is looked up by master contract, space and broker together. A pair from
            // another broker, or a pair that does not exist, ends in NotFound.
            var contract = await _contractRepository.FindSingleAsync(
                ContractSpecifications.ByMasterContractAndSpaceId(request.MasterContractId, request.SpaceId, _userContext.BrokerId), ContractSpecifications.Sorted.ById());

            if (contract == null)
                throw new NotFoundException("Contract not found");

            _securityService.CanDo(Activities.ContractAgg.UpdateContract, contract);

            // Only the rent per meter is changed. Every other contract field keeps its stored
            // value.
            contract.SpaceMonthlyRentCostPerMeter = request.InPlaceRent;

            using (var context = _contractRepository.CreateContext())
            {
                await _contractRepository.UpdateAsync(contract, context);
                Logger.LogInfo("ContractService: Contract updated async " + contract);

                // The asset id is looked up after the update so the AssetChangedEvent names the
                // asset that owns this contract's space.
                var assetId = await _contractRepository.GetAssetIdByContractIdAsync(contract.Id);

                _eventBus.Publish(new ContractChangedEvent(request.MasterContractId));
                _eventBus.Publish(new AssetChangedEvent(assetId));

                return _typeAdapter.Create<Domain.Aggregates.ContractAgg.Contract, ContractDTO>(contract);
            }
        }

        private IEnumerable<ContractSearchResultItemDTO> ProcessJoinedEntities(
            IEnumerable<MasterContractSearchResult> contracts, IEnumerable<FullSpace> spaces)
        {
            // Runs in lenient mode, so contracts the user cannot read become null and are filtered
            // out. ToList forces the security checks and mapping to run once, here.
            return contracts.Select(contract => ProcessJoinedEntity(contract, spaces, false))
                .Where(processed => processed != null).ToList();
        }

        private ContractSearchResultItemDTO ProcessJoinedEntity(MasterContractSearchResult contract, IEnumerable<FullSpace> spaces, bool throwExceptions = true)
        {
            ContractSearchResultItemDTO contractDTO;
            if (throwExceptions)
            {
                _securityService.CanDo(Activities.ContractAgg.ReadContract, contract);
                contractDTO = _typeAdapter.Create<MasterContractSearchResult, ContractSearchResultItemDTO>(contract);
            }
            else
            {
                if (_securityService.TryCanDo(Activities.ContractAgg.ReadContract, contract))
                    contractDTO = _typeAdapter.Create<MasterContractSearchResult, ContractSearchResultItemDTO>(contract);
                else
                    return null;
            }

            // Each contract scans the whole space list for rows whose contract belongs to it. A
            // contract with no matching spaces gets an empty list.
            var contractSpaces = spaces.Where(s => s.Contract.MasterContractId == contract.Id).ToList();

            contractDTO.Spaces = contractSpaces.Select(s => CreateContractSpaceDTO(s)).ToList();

            // A contract that starts in the future is InComing, as in GetFullAsync.
            contractDTO.State = contractDTO.StartDate > DateTime.Now ? ContractStateDTO.InComing
                : contractDTO.StartDate <= DateTime.Now && (contractDTO.EndDate == null || contractDTO.EndDate >= DateTime.Now) ? ContractStateDTO.InPlace : ContractStateDTO.Expired;

            return contractDTO;
        }

        private ContractSpaceDTO CreateContractSpaceDTO(FullSpace s)
        {
            // Builds one space row of a contract view. Contract-specific figures come from the
            // joined contract, and location data comes from the space's asset object, floor and
            // asset.
            return new ContractSpaceDTO
            {
                Id = s.Id,
                Number = s.NumericNumber == null ? s.TextNumber : s.NumericNumber.ToString(),
                TowerId = s.AssetObject.Id,
                TowerName = s.AssetObject.Name,
                AssetObjectId = s.AssetObjectId,
                FloorId = s.FloorId,
                RentableArea = s.Contract.RentableArea,
                VATCost = s.Contract.VATCosts,
                AdditionalCost = s.Contract.AdditionalCosts,
                InPlaceRent = s.Contract.SpaceMonthlyRentCostPerMeter,
                NetRent = s.Contract.SpaceMonthlyRentCostPerMeter * s.RentableArea,
                Floor = _typeAdapter.Create<Floor, FloorDTO>(s.Floor),
                AssetObject = _typeAdapter.Create<AssetObject, AssetObjectDTO>(s.AssetObject),
                AssetName = s.AssetObject.Asset.Name,
            };
        }
        /// <summary>
        /// Each field falls back from the master contract to the space's contract. A non-null
        /// master value for EndDate or Till, or a non-empty master Value, overrides the space's own
        /// setting.
        /// </summary>
        private IEnumerable<ContractOptionsDTO> CreateRenewalOptions(ContractExt contract, IEnumerable<FullSpace> spaces)
        {
            var renewals = new List<ContractOptionsDTO>();
            foreach (var s in spaces)
            {
                var option = new ContractOptionsDTO()
                {
                    Space =  s.NumericNumber == null ? s.TextNumber : s.NumericNumber.ToString(),
                    EndDate = (contract.RenewalEndDate == null ? s.Contract.RenewalEndDate : contract.RenewalEndDate),
                    Till = (contract.RenewalTill == null ? s.Contract.RenewalTill : contract.RenewalTill),
                    Value = string.IsNullOrEmpty(contract.RenewalValue) ? s.Contract.RenewalValue : contract.RenewalValue
                };
                renewals.Add(option);
            }

            // Spaces sharing the same end date, till and value merge into one renewal option with
            // comma-joined space labels. For example, units 101 and 102 with identical terms yield
            // "101,102". Groups where all three fields are empty are dropped. The result is a
            // deferred query that runs again on every enumeration.
            return renewals
                .GroupBy(o => new {o.EndDate, o.Till, o.Value})
                .Select(o => new ContractOptionsDTO
                {
                    EndDate = o.Key.EndDate,
                    Till = o.Key.Till,
                    Value = o.Key.Value,
                    Space = string.Join(",", o.Select(r => r.Space)),
                    Type = ContractOptionsTypeDTO.Renewal
                })
                .Where(o => o.EndDate != null || o.Till != null || !string.IsNullOrEmpty(o.Value));
        }

        public async Task<IndustryStatsDTO> GetStatsByIndustry(ContractSearchCriteriaDTO searchCriteria)
        {
            // Industry totals are scoped by broker and locale and filtered by assets, cities and
            // markets. No security check is made in this method.
            var result = await _contractRepository.GetIndustryStats(_userContext.BrokerId, _userContext.LocaleId, searchCriteria.AssetIds, searchCriteria.Cities, searchCriteria.Markets);

            // Items is a deferred Select, so each tenant list is mapped through the type adapter
            // when the items are enumerated.
            return new IndustryStatsDTO
            {
                Items = result.Select(item => new IndustryStatsItemDTO
                {
                    RentableArea = item.RentableArea,
                    RentableCost = item.RentableCost,
                    IndustryId = item.IndustryId,
                    IndustryType = item.IndustryType,
                    Tenants = _typeAdapter.Create<IEnumerable<IndustryStatsTenant>, IEnumerable<IndustryStatsTenantDTO>>(item.Tenants)
                })
            };
        }
    }
}
