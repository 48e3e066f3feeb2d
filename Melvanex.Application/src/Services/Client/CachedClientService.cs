/*
 * Wraps ClientService with a read-through cache. Reads for one client, a full client and the
 * client list first ask IAppCacheProvider and call the wrapped service only on a miss, then store
 * what it returns. Create and update calls go to the wrapped service first and then write the
 * returned DTO into the cache. Cache keys combine the requested ids with the current user's
 * BrokerId and Role from IUserContext, so different brokers or roles get separate entries for the
 * same client. Region keys depend only on the client id, or are one fixed region for the list, and
 * SearchByName is passed through uncached.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ClientAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Application.Context;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Client
{
    /// <summary>
    /// ICacheDecorated is implemented once per key pair in use; ClientRegionKey appears twice
    /// because a client's plain and full entries are placed in the same region.
    /// </summary>
    public class CachedClientService : IClientService,
        ICacheDecorated<ClientRegionKey, ClientCacheKey>,
        ICacheDecorated<ClientRegionKey, FullClientCacheKey>,
        ICacheDecorated<ClientsRegionKey, ClientsCacheKey>
    {

        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        
        /// <summary>
        /// The wrapped service that does the real work; every cache miss and every create or update
        /// goes through it.
        /// </summary>
        private readonly ClientService _clientService;
        private readonly IAppCacheProvider _cacheProvider;
        /// <summary>
        /// Supplies BrokerId and Role, which are read each time a key is built, so keys follow
        /// whatever the context reports at call time.
        /// </summary>
        private readonly IUserContext<int> _userContext;


        public CachedClientService(ClientService clientService, IAppCacheProvider cacheProvider,
            IUserContext<int> userContext)
        {
            _clientService = clientService;
            _cacheProvider = cacheProvider;
            _userContext = userContext;
        }


        public async Task<ClientShortDTO> CreateAsync(CreateClientRequest request)
        {
            Logger.Debug("CachedClientService: Creating new client");   
            var client = await _clientService.CreateAsync(request);
            Logger.Debug($"CachedClientService: Storing newly created client {client.Id} to cache");   
            // The entry is added only after the service call returns, so nothing is cached if
            // creation throws.
            _cacheProvider.Add(BuildCacheKeyForClient(client.Id), client, BuildRegionKeyForClient(client.Id));
            return client;
        }

        public async Task<IEnumerable<ClientShortDTO>> GetAllAsync(int? brokerId = null)
        {
            Logger.Debug("CachedClientService: Requesting clients from cache");   
            // The requested brokerId is part of the key: a call with null and a call with 5 are
            // cached apart, and each of those is split again by the caller's broker and role.
            string cacheKey = BuildCacheKeyForAllClients(brokerId);
            string regionKey = BuildRegionKeyForAllClients();
            var clients =  _cacheProvider.Get<IEnumerable<ClientShortDTO>>(cacheKey, regionKey);
            // A null from the cache counts as a miss; the fetched list is then cached for later
            // calls that build the same key.
            if (clients == null)
            {
                clients = await _clientService.GetAllAsync(brokerId);
                _cacheProvider.Add(cacheKey, clients, regionKey);
            }

            return clients;
        }

        public async Task<ClientDTO> UpdateAsync(UpdateClientRequest request)
        {
            Logger.Debug($"CachedClientService: Updating async client {request}");   
            var dto = await _clientService.UpdateAsync(request);
            Logger.Debug($"CachedClientService: Saving updated client {dto.Id} to cache");   
            // AddOrUpdate with a factory that returns dto means an existing entry is replaced by
            // the fresh result and a missing one is created.
            _cacheProvider.AddOrUpdate(BuildCacheKeyForClient(dto.Id), BuildRegionKeyForClient(dto.Id), dto, (obj) => dto);
            return dto;
        }

        public async Task<ClientDTO> GetAsync(int id)
        {
            Logger.Debug($"CachedClientService: Requesting client {id} from cache");   
            string cacheKey = BuildCacheKeyForClient(id);
            string regionKey = BuildRegionKeyForClient(id);
            
            var dto = _cacheProvider.Get<ClientDTO>(cacheKey, regionKey);
            // A null from the cache is a miss; the service result is then stored under the same
            // key and region.
            if (dto == null)
            {
                dto =  await _clientService.GetAsync(id);
                _cacheProvider.Add(cacheKey, dto, regionKey);
            }

            return dto;
        }

        public async Task<ClientFullDTO> GetFullClientAsync(int id)
        {
            Logger.Debug($"CachedClientService: Requesting full client {id} from cache");   
            string cacheKey = BuildCacheKeyForFullClient(id);
            // Same region builder as GetAsync, so a client's plain and full entries share one
            // region for that id and differ only by cache key.
            string regionKey = BuildRegionKeyForClient(id);
            
            var dto = _cacheProvider.Get<ClientFullDTO>(cacheKey, regionKey);
            if (dto == null)
            {
                dto =  await _clientService.GetFullClientAsync(id);
                _cacheProvider.Add(cacheKey, dto, regionKey);
            }

            return dto;
        }

        public async Task<ClientDTO> UpdateBasicDataAsync(UpdateClientBasicDataRequest request)
        {
            Logger.Debug($"CachedClientService: Updating basic data client async {request}");   
            var dto = await _clientService.UpdateBasicDataAsync(request);
            Logger.Debug($"CachedClientService: Saving updated client {dto.Id} to cache");   
            _cacheProvider.AddOrUpdate(BuildCacheKeyForClient(dto.Id), BuildRegionKeyForClient(dto.Id), dto, (obj) => dto);
            return dto;
        }

        /// <summary>
        /// No cache here: each search goes straight to the wrapped service.
        /// </summary>
        public async Task<IEnumerable<ClientDTO>> SearchByName(string searchString, int? maxResults)
        {
            return await _clientService.SearchByName(searchString, maxResults);
        }

        /// <summary>
        /// Each overload returns the string already held by the key object, so the key types alone
        /// decide the key format.
        /// </summary>
        public string CalculateCacheKey(ClientCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(ClientsCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(FullClientCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(ClientsRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateRegionKey(ClientRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }


        /// <summary>
        /// Key for one client, scoped to the caller's broker and role.
        /// </summary>
        private string BuildCacheKeyForClient(int clientId)
        {
            return CalculateCacheKey(new ClientCacheKey(clientId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForFullClient(int clientId)
        {
            return CalculateCacheKey(new FullClientCacheKey(clientId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllClients(int? brokerId)
        {
            return CalculateCacheKey(new ClientsCacheKey(brokerId, _userContext.BrokerId, _userContext.Role));
        }
        
        /// <summary>
        /// The region depends on the client id only, not on the caller.
        /// </summary>
        private string BuildRegionKeyForClient(int clientId)
        {
            return CalculateRegionKey(new ClientRegionKey(clientId));
        }

        private string BuildRegionKeyForAllClients()
        {
            return CalculateRegionKey(new ClientsRegionKey());
        }
    }
}
