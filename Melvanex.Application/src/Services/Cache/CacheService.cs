/*
 * Reacts to domain events by evicting the cache regions whose data the event concerns;
 * space-availability events instead set up today's availability stats for the affected asset and
 * broker. Each Handle call builds region keys from the Regions classes and passes their strings to
 * the injected IAppCacheProvider.ClearRegion. Handlers that need related ids open their own
 * repository with the "DefaultConnection" name and dispose it before returning. The cache provider
 * is the only state the handlers share, and no handler calls another.
 */
using System;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.Repositories.ClientAgg;
using Melvanex.DataAccess.Repositories.MasterContractAgg;
using Melvanex.DataAccess.Repositories.SpaceAvailabilityAgg;
using Melvanex.Domain.Events.Asset;
using Melvanex.Domain.Events.Broker;
using Melvanex.Domain.Events.Client;
using Melvanex.Domain.Events.ContractComment;
using Melvanex.Domain.Events.DealComment;
using Melvanex.Domain.Events.Deal;
using Melvanex.Domain.Events.Market;
using Melvanex.Domain.Events.Contract;
using Melvanex.Domain.Events.Landlord;
using Melvanex.Domain.Events.SpaceAvailabilityStats;
using Melvanex.Domain.Events.User;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Messaging.Base;

namespace Melvanex.Application.Services.Cache
{
    /// <summary>
    /// Each IEventHandler&lt;T&gt; listed here pairs with one Handle overload below; adding an
    /// event that affects cached data means adding both the interface and its overload.
    /// </summary>
    public class CacheService : ICacheService,
                                IEventHandler<AssetCreatedEvent>,
                                IEventHandler<AssetChangedEvent>,
                                IEventHandler<BrokerCreatedEvent>,
                                IEventHandler<BrokerChangedEvent>,
                                IEventHandler<ClientCreatedEvent>,
                                IEventHandler<ClientChangedEvent>,
                                IEventHandler<UserCreatedEvent>,
                                IEventHandler<UserChangedEvent>,
                                IEventHandler<ContractCommentCreatedEvent>,
                                IEventHandler<DealCommentCreatedEvent>,
                                IEventHandler<MarketCreatedEvent>,
                                IEventHandler<MarketChangedEvent>,
                                IEventHandler<ContractChangedEvent>,
                                IEventHandler<LandlordCreatedEvent>,
                                IEventHandler<SpaceAvailabilityStatsChangedSinceSpaceCreatedEvent>,
                                IEventHandler<SpaceAvailabilityStatsChangedSinceSpaceAreaUpdatedEvent>,
                                IEventHandler<SpaceAvailabilityStatsChangedSinceSpaceArchivedEvent>,
                                IEventHandler<SpaceAvailabilityStatsChangedSinceSpaceRestoredEvent>,
                                IEventHandler<SpaceAvailabilityStatsChangedEvent>,
                                IEventHandler<DealChangedEvent>,
                                IEventHandler<DealContactsUpdatedEvent>,
                                IEventHandler<DealOptionsUpdatedEvent>,
                                IEventHandler<DealAttachmentAddedEvent>,
                                IEventHandler<DealStageChangedEvent>,
                                IEventHandler<DealDeadEvent>,
                                IEventHandler<DealDeletedEvent>
    {
        // The only state: the cache whose regions are cleared, assigned once in the constructor
        // and never replaced.
        private readonly IAppCacheProvider _appCacheProvider;

        public CacheService(IAppCacheProvider appCacheProvider)
        {
            _appCacheProvider = appCacheProvider;
        }

        // Clears only the shared "assets" region, leaving per-asset, deal and space regions
        // intact.
        public void Handle(AssetCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new AssetsRegionKey().RegionKey);
        }

        // A changed asset clears four regions, e.g. AssetId 12 clears "assets", "deals",
        // "asset_12" and "spaces".
        public void Handle(AssetChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new AssetsRegionKey().RegionKey);
            
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);

            _appCacheProvider.ClearRegion(new AssetRegionKey(@event.AssetId).RegionKey);

            _appCacheProvider.ClearRegion(new SpacesRegionKey().RegionKey);
        }

        public void Handle(BrokerCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new BrokersRegionKey().RegionKey);
        }

        // Created and changed brokers both clear only the "brokers" list; the per-broker region
        // from BrokerRegionKey is not touched here.
        public void Handle(BrokerChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new BrokersRegionKey().RegionKey);
        }

        public void Handle(ClientCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new ClientsRegionKey().RegionKey);
        }

        // Clears the region of every asset the repository links to the client, then the asset
        // list, the client list and the client's own region.
        public void Handle(ClientChangedEvent @event)
        {
            using (var clientRepository = new ClientRepository("DefaultConnection"))
            {
                // If this lookup returns no ids the loop does nothing; if it throws, the
                // ClearRegion calls after the using block are never reached.
                var clientAssetIds = clientRepository.FindClientAssetIds(@event.ClientId);
                foreach (var assetId in clientAssetIds)
                {
                    _appCacheProvider.ClearRegion(new AssetRegionKey(assetId).RegionKey);
                }
            }

            _appCacheProvider.ClearRegion(new AssetsRegionKey().RegionKey);
            _appCacheProvider.ClearRegion(new ClientsRegionKey().RegionKey);
            _appCacheProvider.ClearRegion(new ClientRegionKey(@event.ClientId).RegionKey);
        }

        public void Handle(UserCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new UsersRegionKey().RegionKey);
        }

        public void Handle(UserChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new UsersRegionKey().RegionKey);
            // Clears both the user list and that user's "user_{id}" region.
            _appCacheProvider.ClearRegion(new UserRegionKey(@event.UserId).RegionKey);
        }

        public void Handle(ContractCommentCreatedEvent @event)
        {
            // The comment region is keyed by master contract id, e.g. MasterContractId 9 clears
            // "coment_mastercontract_9".
            _appCacheProvider.ClearRegion(new ContractCommentRegionKey(@event.MasterContractId).RegionKey);
        }

        public void Handle(DealCommentCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealCommentRegionKey(@event.DealId).RegionKey);
        }

        public void Handle(MarketCreatedEvent @event)
        {
            // Both market events clear the single "markets" region.
            _appCacheProvider.ClearRegion(new MarketRegionKey().RegionKey);
        }

        public void Handle(MarketChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new MarketRegionKey().RegionKey);
        }

        public void Handle(ContractChangedEvent @event)
        {
            // Clears the region for the event id as a contract, and the contract list, before the
            // repository lookups below.
            _appCacheProvider.ClearRegion(new ContractRegionKey(@event.ContractId).RegionKey);
            _appCacheProvider.ClearRegion(new ContractsRegionKey().RegionKey);

            using (var masterContractRepository = new MasterContractRepository("DefaultConnection"))
            {
                // The event's ContractId is passed here as a master contract id; each of its
                // contracts is also cached in a region of its own.
                foreach (var contractId in masterContractRepository.GetContractIdsByMasterContractIdSync(@event.ContractId))
                {
                    _appCacheProvider.ClearRegion(new ContractRegionKey(contractId).RegionKey);
                }
                // Each asset linked to the master contract has its per-asset region cleared; the
                // shared asset list is cleared after the repository is disposed.
                var masterContractAssetIds = masterContractRepository.GetAssetIdByMasterContractIdSync(@event.ContractId);
                foreach (var assetId in masterContractAssetIds)
                {
                    _appCacheProvider.ClearRegion(new AssetRegionKey(assetId).RegionKey);
                }
            }
            _appCacheProvider.ClearRegion(new AssetsRegionKey().RegionKey);
        }

        public void Handle(LandlordCreatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new LandlordsRegionKey().RegionKey);
        }

        // This handler and the next three share one body and clear no cache region; they set up
        // stats for the space's asset and broker on the server's local date.
        public void Handle(SpaceAvailabilityStatsChangedSinceSpaceCreatedEvent @event)
        {
            using (var repository = new SpaceAvailabilityStatsRepository("DefaultConnection"))
            {
                var today = DateTime.Today;
                EnsureStatsRecord(repository, today, @event.Space.AssetId, @event.Space.BrokerId);
            }
        }

        public void Handle(SpaceAvailabilityStatsChangedSinceSpaceAreaUpdatedEvent @event)
        {
            using (var repository = new SpaceAvailabilityStatsRepository("DefaultConnection"))
            {
                var today = DateTime.Today;
                EnsureStatsRecord(repository, today, @event.Space.AssetId, @event.Space.BrokerId);
            }
        }

        public void Handle(SpaceAvailabilityStatsChangedSinceSpaceArchivedEvent @event)
        {
            using (var repository = new SpaceAvailabilityStatsRepository("DefaultConnection"))
            {
                var today = DateTime.Today;
                EnsureStatsRecord(repository, today, @event.Space.AssetId, @event.Space.BrokerId);
            }
        }

        public void Handle(SpaceAvailabilityStatsChangedSinceSpaceRestoredEvent @event)
        {
            using (var repository = new SpaceAvailabilityStatsRepository("DefaultConnection"))
            {
                var today = DateTime.Today;
                EnsureStatsRecord(repository, today, @event.Space.AssetId, @event.Space.BrokerId);
            }
        }

        // Handles a batch: one repository serves every (asset, broker) pair, and the date is read
        // once, so a run that crosses midnight still uses a single day.
        public void Handle(SpaceAvailabilityStatsChangedEvent @event)
        {
            using (var repository = new SpaceAvailabilityStatsRepository("DefaultConnection"))
            {
                var today = DateTime.Today;
                foreach (var id in @event.Ids)
                {
                    // Item1 is passed as the asset id and Item2 as the broker id, matching
                    // EnsureStatsRecord's parameter order.
                    EnsureStatsRecord(repository, today, id.Item1, id.Item2);
                }
            }
        }

        // Single place where every stats handler reaches the repository; it takes the interface,
        // so it does not depend on the concrete repository type.
        private static void EnsureStatsRecord(ISpaceAvailabilityStatsRepository repository, DateTime date, int assetId, int brokerId)
        {
            repository.SetupAvailabilityStatsForAsset(date, assetId, brokerId);
        }

        // Every deal event below, from changes to deletion, clears the whole "deals" region rather
        // than a per-deal one.
        public void Handle(DealChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealContactsUpdatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealOptionsUpdatedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealAttachmentAddedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealStageChangedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealDeadEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }

        public void Handle(DealDeletedEvent @event)
        {
            _appCacheProvider.ClearRegion(new DealsRegionKey().RegionKey);
        }
    }
}
