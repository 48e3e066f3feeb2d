/*
 * Wraps a BrokerService with a cache. Reads look in the cache first, under a key built from the
 * requested broker (or the whole list) plus the current user's broker id and role. On a miss they
 * fall back to the wrapped service and store what it returns. Create and update write the returned
 * DTO into the cache, and image calls pass straight through. All entries share one region built
 * from BrokersRegionKey, and the private builders read the user context each time they are called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.BrokerAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Broker
{
    /// <summary>
    /// Names the cache entry for a single broker: the prefix embeds the broker id, so broker 7
    /// gives "broker_7", while the user's broker id and role go to the base class.
    /// </summary>
    public class BrokerCacheKey : CacheKeyBase
    {
        private readonly int _brokerId;

        protected override string Prefix => $"broker_{_brokerId}";

        public BrokerCacheKey(int brokerId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _brokerId = brokerId;
        }
    }

    /// <summary>
    /// Names the cache entry for the full broker list. The prefix is always "brokers", so entries
    /// can differ only through the user values passed to the base.
    /// </summary>
    public class BrokersCacheKey : CacheKeyBase
    {
        protected override string Prefix => "brokers";

        public BrokersCacheKey(int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
        }
    }

    /// <summary>
    /// Implements ICacheDecorated once per key type, both over the same region type, which gives
    /// one CalculateCacheKey overload for single brokers and one for the list.
    /// </summary>
    public class CachedBrokerService : IBrokerService, ICacheDecorated<BrokersRegionKey, BrokerCacheKey>, ICacheDecorated<BrokersRegionKey, BrokersCacheKey>
    {
        private readonly BrokerService _brokerService;
        private readonly IAppCacheProvider _cacheProvider;
        private readonly IUserContext<int> _userContext;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedBrokerService(
            BrokerService brokerService,
            IAppCacheProvider cacheProvider,
            IUserContext<int> userContext)
        {
            _brokerService = brokerService;
            _cacheProvider = cacheProvider;
            _userContext = userContext;
        }

        public string CalculateRegionKey(BrokersRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(BrokerCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(BrokersCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public async Task<BrokerDTO> CreateAsync(CreateBrokerRequest request)
        {
            Logger.Debug($"CachedBrokerService: Creating new broker {request}");
            var created = await _brokerService.CreateAsync(request);
            Logger.Debug($"CachedBrokerService: Storing newly created broker {created.Id} to cache");
            // The broker is cached only after the wrapped service returns it, because its id is
            // known only then.
            _cacheProvider.Add(BuildCacheKeyForBroker(created.Id), created, BuildRegionKey());

            return created;
        }

        public async Task<BrokerDTO> UpdateAsync(UpdateBrokerRequest request)
        {
            Logger.Debug($"CachedBrokerService: Updating async broker {request}");
            var updated = await _brokerService.UpdateAsync(request);
            Logger.Debug($"CachedBrokerService: Saving updated broker {updated.Id} to cache");
            // Passing a factory that returns updated replaces any entry already held for this id,
            // so later reads see the new values.
            _cacheProvider.AddOrUpdate(
                BuildCacheKeyForBroker(updated.Id),
                BuildRegionKey(),
                updated,
                obj => updated);

            return updated;
        }

        public async Task<IEnumerable<BrokerDTO>> GetAllAsync()
        {
            Logger.Debug($"CachedBrokerService: Requesting all brokers from cache");
            var allBrokersCacheKey = BuildCacheKeyForAllBrokers();
            var regionKey = BuildRegionKey();
            var brokers = _cacheProvider.Get<IEnumerable<BrokerDTO>>(allBrokersCacheKey, regionKey);
            // A null result counts as a miss. The fetched list is then stored so the next call
            // under the same user broker id and role is served from the cache.
            if (brokers == null)
            {
                brokers = await _brokerService.GetAllAsync();
                _cacheProvider.Add(allBrokersCacheKey, brokers, regionKey);
            }

            return brokers;
        }

        public async Task<BrokerDTO> GetAsync(int id)
        {
            Logger.Debug($"CachedBrokerService: Requesting broker {id} from cache");
            var brokerCacheKey = BuildCacheKeyForBroker(id);
            var regionKey = BuildRegionKey();
            var broker = _cacheProvider.Get<BrokerDTO>(brokerCacheKey, regionKey);
            // A miss is handled the same way as in GetAllAsync, but under the per-broker key for
            // this id.
            if (broker == null)
            {
                broker = await _brokerService.GetAsync(id);
                _cacheProvider.Add(brokerCacheKey, broker, regionKey);
            }

            return broker;
        }

        /// <summary>
        /// Image changes go straight to the wrapped service, and no cache entry is read or written.
        /// </summary>
        public Task SetImage(int brokerId, ImageFile imageFile)
        {
            return _brokerService.SetImage(brokerId, imageFile);
        }

        public Task ResetImage(int brokerId)
        {
            return _brokerService.ResetImage(brokerId);
        }

        private string BuildCacheKeyForBroker(int brokerId)
        {
            // The key takes the user's broker id and role at call time. The same broker id
            // requested under a different user context therefore maps to a different key string.
            return CalculateCacheKey(new BrokerCacheKey(brokerId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllBrokers()
        {
            return CalculateCacheKey(new BrokersCacheKey(_userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKey()
        {
            return CalculateRegionKey(new BrokersRegionKey());
        }
    }
}
