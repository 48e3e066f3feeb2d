/*
 * Application-layer operations on market aggregates: create, update, delete, read one, list all
 * and search, each returning DTOs built by the type adapter. Every method logs at debug level and
 * passes an activity to the security service before any repository call. Writes first load and
 * validate through the repository. They then open a unit of work obtained from that same
 * repository, make the change inside it, and publish a market event before the context is
 * disposed. Reads never open a unit of work and never publish events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.Exceptions;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.MarketAgg;
using Melvanex.Domain.Aggregates.MarketAgg;
using Melvanex.Domain.Events.Market;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Market
{
    public class MarketService : IMarketService
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the service.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        /// <summary>
        /// Assigned once in the constructor and never reassigned; the repository also supplies the
        /// units of work that scope each write.
        /// </summary>
        private readonly IMarketRepository _marketRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;
        private readonly IEventBus _eventBus;

        public MarketService(IMarketRepository marketRepository, 
                             ISecurityService securityService,            
                             IUserContext<int> userContext,
                             ITypeAdapter typeAdapter,
                             IEventBus eventBus)
        {
            _marketRepository = marketRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
            _eventBus = eventBus;
        }

        /// <summary>
        /// The duplicate-name check runs before mapping, so when the name is taken nothing is
        /// inserted and no event is published.
        /// </summary>
        public async Task<MarketDTO> CreateAsync(MarketRequest request)
        {
            Logger.Debug($"MarketService: Creating new market async {request}.");

            _securityService.CanDo(Activities.MarketAgg.CreateMarket);

            // Any market whose name matches counts as a conflict; only whether the result is null
            // is tested, not which record it is.
            var existingMarket = await _marketRepository.FindSingleAsync(MarketSpecifications.ByName(request.Name), MarketSpecifications.Sorted.ById(true));
            if (existingMarket != null)
                throw new AlreadyExistsException($"Market with same name already exists {request.Name}.");

            var market = _typeAdapter.Create<MarketRequest, Domain.Aggregates.MarketAgg.Market>(request);
           
            using (var unitOfWork = _marketRepository.CreateContext())
            {
                // The repository returns the new key, which is written back so that the published
                // event and the returned DTO both carry it.
                market.Id = await _marketRepository.InsertAsync(market, unitOfWork);
                Logger.LogInfo($"MarketService: New market created {market}");
                // Publishing inside the using block means the event is raised while the unit of
                // work is still open.
                _eventBus.Publish(new MarketCreatedEvent(market.Id));
            }

            return _typeAdapter.Create<Domain.Aggregates.MarketAgg.Market, MarketDTO>(market);
        }

        public async Task<MarketDTO> UpdateAsync(MarketRequest request)
        {
            Logger.Debug($"MarketService: Updating market async {request}.");

            _securityService.CanDo(Activities.MarketAgg.UpdateMarket);

            // The target is loaded first, so an unknown id fails with NotFoundException before the
            // name check runs.
            var market = await _marketRepository.FindByIdAsync(request.Id);
            if (market == null)
                throw new NotFoundException("Market not found.");

            var existingMarket = await _marketRepository.FindSingleAsync(MarketSpecifications.ByName(request.Name), MarketSpecifications.Sorted.ById(true));
            // A match with the same Id is the market itself, so keeping its own name passes:
            // request Id 5 named "North" that finds market 5 is allowed, while finding market 7
            // named "North" throws.
            if (existingMarket != null && existingMarket.Id != request.Id)
                throw new AlreadyExistsException($"Market with same name already exists {request.Name}");

            // Copies request values onto the loaded entity in place, so that same instance is
            // saved, published by Id and mapped to the result.
            _typeAdapter.Update(request, market);

            using (var unitOfWork = _marketRepository.CreateContext())
            {
                await _marketRepository.UpdateAsync(market, unitOfWork);
                Logger.LogInfo($"MarketService: Market updated async {market}");
                _eventBus.Publish(new MarketChangedEvent(market.Id));
            }

            return _typeAdapter.Create<Domain.Aggregates.MarketAgg.Market, MarketDTO>(market);
        }

        public async Task DeleteAsync(int id)
        {
            Logger.Debug($"MarketService: Deleting market async {id}.");

            _securityService.CanDo(Activities.MarketAgg.DeleteMarket);

            var market = await _marketRepository.FindByIdAsync(id);

            if (market == null)
                throw new NotFoundException("Market not found.");

            // The reference check runs before the unit of work is opened, so a refused delete
            // neither writes nor publishes.
            var possibleToDelete = await _marketRepository.IsPossibleToDelete(market.Id);

            if (!possibleToDelete)
                throw new BadRequestException($"Cannot delete market {market.Name} because it is referenced by assets.");

            using (var unitOfWork = _marketRepository.CreateContext())
            {
                await _marketRepository.DeleteAsync(market, unitOfWork);
                Logger.LogInfo($"MarketService: Market deleted async {id}");
                // Deletion raises the same changed event type as update, carrying the id from the
                // argument.
                _eventBus.Publish(new MarketChangedEvent(id));
            }
        }

        public async Task<IEnumerable<MarketDTO>> GetAllAsync()
        {
            Logger.Debug("MarketService: Getting all markets async.");

            _securityService.CanDo(Activities.MarketAgg.ListMarkets);

            // Unfiltered specification ordered by name; unlike Search, no result limit is applied
            // here.
            var markets = await _marketRepository.FindAsync(MarketSpecifications.Any(), MarketSpecifications.Sorted.ByName(true));
           
            return _typeAdapter.Create<IEnumerable<Domain.Aggregates.MarketAgg.Market>, IEnumerable<MarketDTO>>(markets);
        }

        public async Task<MarketDTO> GetAsync(int id)
        {
            Logger.Debug($"MarketService: Getting  market  by id async {id}.");

            _securityService.CanDo(Activities.MarketAgg.ReadMarket);

            var market = await _marketRepository.FindByIdAsync(id);
            if (market == null)
                throw new NotFoundException("Market not found.");

            return _typeAdapter.Create<Domain.Aggregates.MarketAgg.Market, MarketDTO>(market);
        }

        public async Task<IEnumerable<MarketDTO>> Search(string searchString, int? maxResults)
        {
            Logger.Debug($"MarketService: Searching markets by string {searchString}");

            // Search is gated by the same list activity as GetAllAsync rather than a separate one.
            _securityService.CanDo(Activities.MarketAgg.ListMarkets);

            // The search string and the nullable limit are passed through unchanged, leaving
            // matching and any cap to the repository.
            var markets = await _marketRepository.Search(searchString, maxResults);

            return _typeAdapter.Create<IEnumerable<Domain.Aggregates.MarketAgg.Market>, IEnumerable<MarketDTO>>(markets);
        }
    }
}
