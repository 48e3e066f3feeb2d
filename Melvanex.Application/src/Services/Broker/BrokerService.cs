/*
 * Application service for broker records: it creates, updates, lists and reads brokers and sets or
 * clears a broker's logo image. Each public method logs, checks a permission through the security
 * service and reads or writes through the broker repository. A broker's currency is kept in a
 * separate SpecialSymbol row of the Currency type, keyed by broker id, and is copied onto each DTO
 * after mapping. Logo images go to a blob container named in app settings, and each successful
 * change publishes a BrokerCreatedEvent or a BrokerChangedEvent on the event bus.
 */
using FastMapper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.BrokerAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.TypeAdapter;
using Melvanex.Application.Security;
using Melvanex.DataAccess.Repositories.BrokerAgg;
using Melvanex.DataAccess.Repositories.SpecialSymbolAgg;
using Melvanex.Domain.Aggregates.BrokerAgg;
using Melvanex.Domain.Aggregates.SpecialSymbolAgg;
using Melvanex.Domain.Events.Broker;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.DataAccess.ServiceAgents;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Broker
{
    public class BrokerService : IBrokerService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly ISecurityService _securityService;
        private readonly IBrokerRepository _brokerRepository;
        private readonly ISpecialSymbolRepository _specialSymbolRepository;
        private readonly IAzureBlobStorageServiceAgent _blobStorageAgent;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;
        /// <summary>
        /// Read once in the constructor from the AssetImagesBlobContainerName app setting; every
        /// image store and remove in this class uses it.
        /// </summary>
        private readonly string _assetImagesBlobContainerName;
        public BrokerService(ISecurityService securityService,
                            IBrokerRepository brokerRepository,
                            ISpecialSymbolRepository specialSymbolRepository,
                            IAzureBlobStorageServiceAgent blobStorageAgent,
                            ITypeAdapter typeAdapter,
                            IEventBus eventBus)
        {
            _securityService = securityService;
            _brokerRepository = brokerRepository;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
            _specialSymbolRepository = specialSymbolRepository;
            _blobStorageAgent = blobStorageAgent;

            _assetImagesBlobContainerName = ConfigurationManager.AppSettings["AssetImagesBlobContainerName"];
        }

        public async Task<BrokerDTO> CreateAsync(CreateBrokerRequest request)
        {
            Logger.Debug($"BrokerService: Creating new broker async {request}");
            // Checked before the name lookup and with no broker argument, because the broker does
            // not exist yet.
            _securityService.CanDo(Activities.BrokerAgg.CreateBroker);

            // Any broker already stored under this name blocks creation; the id ordering is passed
            // together with the name filter.
            var broker = await _brokerRepository.FindSingleAsync(
                                        BrokerSpecifications.ByName(request.Name),
                                        BrokerSpecifications.Sorted.ById());

            if (broker != null)
            {
                throw new AlreadyExistsException($"Broker with same name already exists {request.Name}");
            }

            broker = _typeAdapter.Create<CreateBrokerRequest, Domain.Aggregates.BrokerAgg.Broker>(request);
            // New brokers always start Active, whatever the request holds.
            broker.State = BrokerState.Active;

            // The broker insert and the currency symbol insert share this one context.
            using (var context = _brokerRepository.CreateContext())
            {
                var id = await _brokerRepository.InsertAsync(broker, context);
                // The id returned by the insert is copied onto the entity so the symbol's
                // BrokerId, the event and the DTO all carry it.
                broker.Id = id;

                var specialSymbol = new SpecialSymbol
                {
                    BrokerId = id,
                    SymbolTypeId = (int)SymbolType.Currency,
                    Value = request.Currency,
                };

                var specialSymbolId = await _specialSymbolRepository.InsertAsync(specialSymbol, context);
                specialSymbol.Id = specialSymbolId;

                Logger.LogInfo($"BrokerService: New broker created async {broker}");

                if (request.Image != null)
                {
                   // The private overload opens its own context and unit of work, checks its own
                   // permission and publishes a BrokerChangedEvent, so a create with an image
                   // publishes that event before the BrokerCreatedEvent below.
                   await SetImage(broker, request.Image);
                }

                _eventBus.Publish(new BrokerCreatedEvent(broker.Id));

                var brokerDTO = _typeAdapter.Create<Domain.Aggregates.BrokerAgg.Broker, BrokerDTO>(broker);
                // The mapped DTO gets its Currency from the symbol row, not from the broker
                // entity.
                brokerDTO.Currency = specialSymbol.Value;

                return brokerDTO;
            }
        }

        public async Task<BrokerDTO> UpdateAsync(UpdateBrokerRequest request)
        {
            Logger.Debug($"BrokerService: Updating broker async {request}");

            var savedBroker = await _brokerRepository.FindByIdAsync(request.Id);
            if (savedBroker == null)
            {
                throw new NotFoundException($"Unable to find broker Id {request.Id}");
            }

            // A name match counts as a conflict only when it belongs to another broker: if saved
            // Id 7 is renamed and the match is Id 7, it passes; if the match is Id 9, it throws.
            var duplicateBroker = await _brokerRepository.FindSingleAsync(
                                                BrokerSpecifications.ByName(request.Name),
                                                BrokerSpecifications.Sorted.ById());

            if (duplicateBroker != null && duplicateBroker.Id != savedBroker.Id)
            {
                throw new AlreadyExistsException($"Broker with same name already exists {request.Name}");
            }

            // Can be null for a broker that has no currency row yet; that case is handled inside
            // the context below.
            var specialSymbol = await _specialSymbolRepository.GetBySymbolTypeAsync(
                                        (int)SymbolType.Currency,
                                        savedBroker.Id);

            // The permission is checked against the loaded broker, after both lookups and before
            // any change is applied to it.
            _securityService.CanDo(Activities.BrokerAgg.UpdateBroker, savedBroker);

            // Copies the request's fields onto the loaded entity in place, so UpdateAsync writes
            // the merged entity.
            _typeAdapter.Update<UpdateBrokerRequest, Domain.Aggregates.BrokerAgg.Broker>(request, savedBroker);

            using (var context = _brokerRepository.CreateContext())
            {
                await _brokerRepository.UpdateAsync(savedBroker, context);
                // Three cases: with no symbol row a new one is inserted; with a different value
                // the row is updated; with the same value nothing is written. In every case the
                // DTO ends up with the request's currency.
                if (specialSymbol == null)
                {
                    specialSymbol = new SpecialSymbol
                    {
                        BrokerId = savedBroker.Id,
                        SymbolTypeId = (int)SymbolType.Currency,
                        Value = request.Currency,
                    };

                    var specialSymbolId = await _specialSymbolRepository.InsertAsync(specialSymbol, context);
                    specialSymbol.Id = specialSymbolId;
                } 
                else if (specialSymbol.Value != request.Currency)
                {
                    specialSymbol.Value = request.Currency;
                    await _specialSymbolRepository.UpdateAsync(specialSymbol, context);
                }

                Logger.LogInfo($"BrokerService: Broker updated async {savedBroker}");

                _eventBus.Publish(new BrokerChangedEvent(savedBroker.Id));

                var brokerDTO = _typeAdapter.Create<Domain.Aggregates.BrokerAgg.Broker, BrokerDTO>(savedBroker);
                brokerDTO.Currency = specialSymbol.Value;

                return brokerDTO;
            }
        }

        public async Task<IEnumerable<BrokerDTO>> GetAllAsync()
        {
            Logger.Debug($"BrokerService: Getting all async");

            _securityService.CanDo(Activities.BrokerAgg.ListBrokers);

            // Every broker is loaded, and ProcessEntities then drops those the caller may not read
            // instead of failing the whole call.
            var brokers = await _brokerRepository.FindAsync(BrokerSpecifications.Any());

            var brokerDTOs = ProcessEntities(brokers).ToList();
            // All currency symbols are fetched in one call and matched to brokers in memory by
            // BrokerId; the first match wins, and a broker without one gets a null Currency.
            var specialSymbols = (await _specialSymbolRepository.GetBySymbolTypeAsync((int) SymbolType.Currency)).ToList();
            foreach (var dto in brokerDTOs)
            {
                var specialSymbol = specialSymbols.FirstOrDefault(c => c.BrokerId == dto.Id);
                dto.Currency = specialSymbol?.Value;
            }

            return brokerDTOs;
        }

        public async Task<BrokerDTO> GetAsync(int id)
        {
            Logger.Debug($"BrokerService: Getting Broker Id {id} async");

            var broker = await _brokerRepository.FindByIdAsync(id);

            // The broker may be null here. ProcessEntity, in its default throwing mode, then
            // raises NotFoundException for a missing broker and runs the ReadBroker check again.
            _securityService.CanDo(Activities.BrokerAgg.ReadBroker, broker);

            var brokerDTO = ProcessEntity(broker, id);

            var specialSymbol = await _specialSymbolRepository.GetBySymbolTypeAsync((int) SymbolType.Currency, brokerDTO.Id);
            
            // Currency stays null when the broker has no currency symbol.
            brokerDTO.Currency = specialSymbol?.Value;

            return brokerDTO;
        }

        public async Task SetImage(int brokerId, ImageFile imageFile)
        {
            Logger.Debug($"BrokerService: Setting broker {brokerId} image async");

            // Loads the broker so that a bad id ends in NotFoundException before any blob work
            // starts.
            var broker = await _brokerRepository.FindByIdAsync(brokerId);

            if (broker == null)
            {
                throw new NotFoundException($"Unable to find broker Id {brokerId}");
            }

            await SetImage(broker, imageFile);
        }

        /// <summary>
        /// Replaces the logo under the AssetAgg.UpdateAssetImage permission. Any existing blob is
        /// removed first, then the new file is stored, and its returned URL and content type are
        /// saved on the broker.
        /// </summary>
        private async Task SetImage(Domain.Aggregates.BrokerAgg.Broker broker, ImageFile imageFile)
        {
            _securityService.CanDo(Activities.AssetAgg.UpdateAssetImage, broker);

            using (var context = _brokerRepository.CreateContext())
            using (var uow = context.CreateUnitOfWork())
            {
                if (!string.IsNullOrWhiteSpace(broker.LogoImageUrl))
                {
                    await _blobStorageAgent.RemoveImageAsync(_assetImagesBlobContainerName, broker.LogoImageUrl);
                }

                broker.LogoImageUrl = await _blobStorageAgent.StoreImageAsync(_assetImagesBlobContainerName, imageFile);
                broker.LogoImageContentType = imageFile.ContentType;
                await _brokerRepository.UpdateAsync(broker, context);

                // Commits the broker update made through the context; the event below is published
                // only after this commit.
                uow.SaveChanges();

                _eventBus.Publish(new BrokerChangedEvent(broker.Id));

                Logger.LogInfo($"BrokerService: Broker image set async {broker.Id}");
            }
        }

        /// <summary>
        /// Clears a broker's logo under the AssetAgg.UpdateAsset permission. A broker with no logo
        /// URL gets NotFoundException, even though the broker exists.
        /// </summary>
        public async Task ResetImage(int brokerId)
        {
            Logger.Debug($"BrokerService: Resetting broker {brokerId} image async");

            var broker = await _brokerRepository.FindByIdAsync(brokerId);

            if (broker == null)
            {
                throw new NotFoundException($"Unable to find broker Id {brokerId}");
            }

            _securityService.CanDo(Activities.AssetAgg.UpdateAsset, broker);

            if (!string.IsNullOrWhiteSpace(broker.LogoImageUrl))
            {
                using (var context = _brokerRepository.CreateContext())
                using (var uow = context.CreateUnitOfWork())
                {
                    // The blob is deleted before broker.ResetImage() and the repository update,
                    // using the URL still held on the entity.
                    await _blobStorageAgent.RemoveImageAsync(_assetImagesBlobContainerName, broker.LogoImageUrl);
                    broker.ResetImage();
                    await _brokerRepository.UpdateAsync(broker, context);

                    uow.SaveChanges();

                    _eventBus.Publish(new BrokerChangedEvent(broker.Id));

                    Logger.LogInfo($"BrokerService: Broker image reset async {broker.Id}");
                }
            }
            else
            {
                throw new NotFoundException($"Unable to find image for broker Id {brokerId}");
            }
        }
        /// <summary>
        /// Maps one broker to a DTO in one of two modes. With throwExceptions true, a missing
        /// broker throws NotFoundException and CanDo enforces ReadBroker. With false, a missing
        /// broker or a failed TryCanDo returns null. The brokerId parameter is used only in the
        /// error message.
        /// </summary>
        private BrokerDTO ProcessEntity(Domain.Aggregates.BrokerAgg.Broker broker, int brokerId, bool throwExceptions = true)
        {
            if (broker == null)
            {
                if (throwExceptions)
                {
                    throw new NotFoundException($"Unable to find broker Id {brokerId}");
                }
                else
                {
                    return null;
                }
            }

            if (throwExceptions)
            {
                _securityService.CanDo(Activities.BrokerAgg.ReadBroker, broker);
                return _typeAdapter.Create<Domain.Aggregates.BrokerAgg.Broker, BrokerDTO>(broker);
            }
            
            return _securityService.TryCanDo(Activities.BrokerAgg.ReadBroker, broker)
                            ? _typeAdapter.Create<Domain.Aggregates.BrokerAgg.Broker, BrokerDTO>(broker)
                            : null;
        }

        /// <summary>
        /// Uses the non-throwing mode so unreadable or null entries are filtered out. For example,
        /// with three brokers of which the caller may read two, the result holds two DTOs. ToList
        /// runs every permission check here, once.
        /// </summary>
        private IEnumerable<BrokerDTO> ProcessEntities(IEnumerable<Domain.Aggregates.BrokerAgg.Broker> brokers)
        {
            return brokers
                    .Select(broker => ProcessEntity(broker, broker.Id, false))
                    .Where(processed => processed != null)
                    .ToList();
        }
    }
}
