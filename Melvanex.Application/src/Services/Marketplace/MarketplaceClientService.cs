/*
 * Serves the marketplace client screens with three paged list queries (active, past, all) and one
 * detailed client view. Each is gated by a security activity and scoped to the broker and locale
 * from the user context. Repositories return domain objects, and the type adapter turns them into
 * DTOs. The detail view also loads the client's deals, representatives and latest comments and
 * changes. For each deal, GetLastUpdates then picks the newer of its last comment and last change,
 * and builds a history record through the deal service when the change wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.MarketplaceAgg;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.Security;
using Melvanex.Application.Context;
using Melvanex.Application.Services.Deal;
using Melvanex.Application.TypeAdapter;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.JournalAgg;
using Melvanex.DataAccess.Repositories.MarketplaceAgg;
using Melvanex.DataAccess.Repositories.RepresentativeAgg;
using Melvanex.Domain.Aggregates.JournalAgg;
using Melvanex.Domain.Aggregates.MarketplaceAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;
using Melvanex.DataAccess.Repositories.DealAgg;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.Application.Services.Marketplace
{
    using Representative = Melvanex.Domain.Aggregates.RepresentativeAgg.Representative;

    public class MarketplaceClientService : IMarketplaceClientService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IMarketplaceClientRepository _marketplaceRepository;
        private readonly IFullDealRepository _fullDealRepository;
        private readonly IMultiChangeRepository _multiChangeRepository;
        private readonly IDealCommentRepository _dealCommentRepository;
        private readonly IRepresentativeRepository _representativeRepository;
        /// <summary>
        /// Used only in GetLastUpdates, to turn a winning field change into a history record.
        /// </summary>
        private readonly IDealService _dealService;
        private readonly ISecurityService _securityService;
        /// <summary>
        /// Supplies the broker id that scopes client lookups and the locale id passed to every
        /// repository query that takes one.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;

        public MarketplaceClientService(IMarketplaceClientRepository marketplaceRepository,
            IFullDealRepository fullDealRepository,
            IMultiChangeRepository multiChangeRepository,
            IDealCommentRepository dealCommentRepository,
            IRepresentativeRepository representativeRepository,
            IDealService dealService,
            ISecurityService securityService,
            IUserContext<int> userContext,
            ITypeAdapter typeAdapter)
        {
            _marketplaceRepository = marketplaceRepository;
            _fullDealRepository = fullDealRepository;
            _dealCommentRepository = dealCommentRepository;
            _multiChangeRepository = multiChangeRepository;
            _representativeRepository = representativeRepository;
            _dealService = dealService;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
        }

        /// <summary>
        /// The request carries only filters, sort and paging. Broker and locale always come from
        /// the user context, not from the caller's criteria.
        /// </summary>
        public async Task<IEnumerable<MarketplaceClientDTO>> GetMarketplaceActiveClients(
            MarketplaceClientSearchCriteriaDTO request)
        {
            Logger.Debug("MarketplaceService: Getting active clients.");
            // The permission check runs before any repository call.
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            var domainClients = await _marketplaceRepository.GetMarketplaceActiveClients(_userContext.BrokerId,
                request.Industries,
                request.Assets,
                _userContext.LocaleId,
                request.Markets,
                request.Cities,
                request.SortBy,
                request.SortDirection,
                request.PageNumber,
                request.PageSize);

            // Maps the whole sequence in one adapter call rather than item by item.
            return _typeAdapter.Create<IEnumerable<MarketplaceClient>, IEnumerable<MarketplaceClientDTO>>(domainClients);
        }

        /// <summary>
        /// Same as the active list, with the same filters, paging and permission, but it reads past
        /// clients.
        /// </summary>
        public async Task<IEnumerable<MarketplaceClientDTO>> GetMarketplacePastClients(
            MarketplaceClientSearchCriteriaDTO request)
        {
            Logger.Debug("MarketplaceService: Getting past clients.");
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            var domainClients = await _marketplaceRepository.GetMarketplacePastClients(_userContext.BrokerId,
                request.Industries,
                request.Assets,
                _userContext.LocaleId,
                request.Markets,
                request.Cities,
                request.SortBy,
                request.SortDirection,
                request.PageNumber,
                request.PageSize);

            return _typeAdapter.Create<IEnumerable<MarketplaceClient>, IEnumerable<MarketplaceClientDTO>>(domainClients);
        }

        /// <summary>
        /// Same filters and paging as the other two lists, but over all clients of the broker.
        /// </summary>
        public async Task<IEnumerable<MarketplaceClientDTO>> GetMarketplaceAllClients(
            MarketplaceClientSearchCriteriaDTO request)
        {
            Logger.Debug("MarketplaceService: Getting all clients.");
            _securityService.CanDo(Activities.MarketPlaceAgg.ListClients);

            var domainClients = await _marketplaceRepository.GetMarketplaceAllClients(_userContext.BrokerId,
                request.Industries,
                request.Assets,
                _userContext.LocaleId,
                request.Markets,
                request.Cities,
                request.SortBy,
                request.SortDirection,
                request.PageNumber,
                request.PageSize);

            return _typeAdapter.Create<IEnumerable<MarketplaceClient>, IEnumerable<MarketplaceClientDTO>>(domainClients);
        }

        /// <summary>
        /// Returns null when the broker-scoped lookup finds no client, before any deal,
        /// representative or comment query runs.
        /// </summary>
        public async Task<FullMarketplaceClientDTO> GetMarketplaceClientById(int id)
        {
            Logger.Debug("MarketplaceService: Getting full client.");
            _securityService.CanDo(Activities.MarketPlaceAgg.ReadClient);

            var domainClient = await _marketplaceRepository.GetMarketplaceClientById(_userContext.BrokerId, id, _userContext.LocaleId);
            if (domainClient == null)
                return null;

            // The adapter fills the client's own fields. Deals, representatives and last updates
            // are attached below.
            var client = _typeAdapter.Create<MarketplaceClient, FullMarketplaceClientDTO>(domainClient);

            // Deals are loaded by client id and locale only. The broker scope rests on the client
            // lookup above having succeeded.
            var deals = await _fullDealRepository.GetByClientIdAsync(id, _userContext.LocaleId);
            // These stages count as active and Executed as executed. Any other stage shows up in
            // neither list.
            var activeStageIds = new List<int>() { (int)DealStages.Inquiry, (int)DealStages.Viewing, (int)DealStages.Negotiation, (int)DealStages.UnderOffer };
            // Deleted deals are dropped from both lists.
            client.ActiveDeals = deals.Where(d => activeStageIds.Contains(d.DealStageId) && !d.IsDeleted)
                .Select(d => _typeAdapter.Create<FullDeal, DealFullDTO>(d)).ToList();
            // A deal in stage Executed passes only this filter, since Executed is not in
            // activeStageIds, so no deal appears in both lists.
            client.ExecutedDeals = deals.Where(d => d.DealStageId == (int)DealStages.Executed && !d.IsDeleted)
                .Select(d => _typeAdapter.Create<FullDeal, DealFullDTO>(d)).ToList();

            // Representatives are loaded by client id with a name sort and mapped as a whole
            // sequence.
            var representatives = await _representativeRepository
                .FindAsync(RepresentativeSpecifications.ByClientId(id), RepresentativeSpecifications.Sorted.ByName(true));

            client.Representatives = _typeAdapter.Create<IEnumerable<Representative>, IEnumerable<RepresentativeDTO>>(representatives);

            // The latest comments and changes are read once for all of the client's deals and
            // matched to each deal in memory, so these two queries do not repeat per deal.
            var latestDealsComments = await _dealCommentRepository.FindLastForDealsByClientIdAsync(id);
            var latestDealsUpdates = await _multiChangeRepository.FindLastForDealsByClientIdAsync(id);

            // Deals are handled one at a time, and each one may await a history build from the
            // deal service.
            foreach (var deal in client.ActiveDeals)
            {
                deal.LastUpdate = await GetLastUpdates(deal, latestDealsComments, latestDealsUpdates);
            }

            foreach (var deal in client.ExecutedDeals)
            {
                deal.LastUpdate = await GetLastUpdates(deal, latestDealsComments, latestDealsUpdates);
            }

            return client;
        }

        /// <summary>
        /// Picks the most recent activity of one deal from the preloaded comments and changes. Only
        /// the first entry with a matching deal id is taken from each collection, so the result
        /// depends on the order in which the repositories return them.
        /// </summary>
        private async Task<DealLastUpdateDTO> GetLastUpdates(
            DealFullDTO deal,
            IEnumerable<DealCommentSearchItem> comments,
            IEnumerable<MultiChange> updates)
        {
            var lastComment = comments.Where(c => c.DealId == deal.Id).FirstOrDefault();
            var lastChange = updates.Where(u => u.EntityId == deal.Id).FirstOrDefault();
            DealLastUpdateDTO lastUpdate = null;
            // With neither a comment nor a change, lastUpdate stays null. With only a change, a
            // history record is built.
            if (lastComment == null)
            {
                if (lastChange != null)
                {
                    var historyItem = await _dealService.BuildHistoryRecord(lastChange, _userContext.LocaleId);
                    lastUpdate = _typeAdapter.Create<DealHistoryDTO, DealLastUpdateDTO>(historyItem);
                }
            }

            else if (lastChange == null)
            {
                lastUpdate = _typeAdapter.Create<DealCommentSearchItem, DealLastUpdateDTO>(lastComment);
            }

            else if (lastComment.CreatedAt > lastChange.Timestamp)
            {
                lastUpdate = _typeAdapter.Create<DealCommentSearchItem, DealLastUpdateDTO>(lastComment);
            }

            else
            {
                // The deal service turns the raw change into a history record for the user's
                // locale before it is mapped to the last-update DTO.
                var historyItem = await _dealService.BuildHistoryRecord(lastChange, _userContext.LocaleId);
                lastUpdate = _typeAdapter.Create<DealHistoryDTO, DealLastUpdateDTO>(historyItem);
            }

            return lastUpdate;
        }
    }
}
