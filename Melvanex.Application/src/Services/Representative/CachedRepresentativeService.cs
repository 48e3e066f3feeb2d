/*
 * Wraps the representative service with a read-through cache. Reads look up an entry whose key
 * combines the client id with the current user's broker id and role. On a miss they call the
 * wrapped service and store the result. Create and update call the wrapped service first, then
 * cache the returned representative under its single-entry key. Every entry sits in a region keyed
 * by client id alone, and delete and search pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.RepresentativeAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Representative
{
    public class CachedRepresentativeService : IRepresentativeService, 
        ICacheDecorated<ClientRegionKey,RepresentativeCacheKey>,
        ICacheDecorated<ClientRegionKey,RepresentativesCacheKey>
    {
        /// <summary>
        /// The concrete uncached service; every cache miss and every write is delegated to it.
        /// </summary>
        private readonly RepresentativeService _representativeService;
        private readonly IAppCacheProvider _cacheProvider;
        /// <summary>
        /// Supplies BrokerId and Role, read each time a key is built so keys follow the current
        /// user.
        /// </summary>
        private readonly IUserContext<int> _userContext;

        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedRepresentativeService(
            RepresentativeService representativeService,
            IAppCacheProvider cacheProvider,
            IUserContext<int> userContext)
        {
            _representativeService = representativeService;
            _cacheProvider = cacheProvider;
            _userContext = userContext;
        }

        /// <summary>
        /// A null from the cache counts as a miss: the list is fetched from the wrapped service and
        /// added. The next call for this client by a user with the same broker and role is then
        /// served from the cache.
        /// </summary>
        public async Task<IEnumerable<RepresentativeDTO>> GetAllByClientIdAsync(int clientId)
        {
            Logger.Debug($"CachedRepresentativeService: Requesting representatives from cache for client Id {clientId}");

            var cacheKey = BuildCacheKeyForAllRepresentatives(clientId);
            var regionKey = BuildRegionKey(clientId);

            var representatives = _cacheProvider.Get<IEnumerable<RepresentativeDTO>>(cacheKey, regionKey);

            if (representatives == null)
            {
                representatives = await _representativeService.GetAllByClientIdAsync(clientId);

                _cacheProvider.Add(cacheKey, representatives, regionKey);
            }

            return representatives;
        }

        /// <summary>
        /// Same read-through pattern as the list lookup, keyed by client, representative id, broker
        /// and role.
        /// </summary>
        public async Task<RepresentativeDTO> GetByIdAndClientIdAsync(int clientId, int id)
        {
            Logger.Debug($"CachedRepresentativeService: Requesting representatives from cache Id {id} client Id {clientId}");

            var cacheKey = BuildCacheKeyForRepresentative(clientId, id);
            var regionKey = BuildRegionKey(clientId);

            var representative = _cacheProvider.Get<RepresentativeDTO>(cacheKey, regionKey);

            if (representative == null)
            {
                representative = await _representativeService.GetByIdAndClientIdAsync(clientId, id);

                _cacheProvider.Add(cacheKey, representative, regionKey);
            }

            return representative;
        }

        public async Task<RepresentativeDTO> CreateAsync(ClientRepresentativeRequest request, int clientId)
        {
            Logger.Debug($"CachedRepresentativeService: Creating new representative {request} for client Id {clientId}");

            RepresentativeDTO dto = await _representativeService.CreateAsync(request, clientId);
            Logger.Debug($"CachedRepresentativeService: Storing newly created representative {dto.Id} to cache");

            // Stored only under the single-representative key; the client's list entry is left as
            // it was.
            _cacheProvider.Add(BuildCacheKeyForRepresentative(clientId, dto.Id), dto, BuildRegionKey(clientId));

            return dto;
        }

        public async Task<RepresentativeDTO> UpdateAsync(ClientRepresentativeRequest request, int clientId)
        {
            Logger.Debug($"CachedRepresentativeService: Updating async representative {request} client Id {clientId}");

            var dto = await _representativeService.UpdateAsync(request, clientId);
            Logger.Debug($"CachedRepresentativeService: Saving updated representative {dto.Id} to cache");
            // The update factory ignores the old value, so any existing entry for this
            // representative is replaced by the updated DTO.
            _cacheProvider.AddOrUpdate(BuildCacheKeyForRepresentative(clientId, dto.Id), BuildRegionKey(clientId), dto, obj => dto);
            return dto;
        }

        /// <summary>
        /// Goes straight to the wrapped service; no cache entry is touched.
        /// </summary>
        public Task DeleteAsync(int id, int clientId)
        {
            return _representativeService.DeleteAsync(id, clientId);
        }

        /// <summary>
        /// Not cached; every call reaches the wrapped service.
        /// </summary>
        public Task<IEnumerable<RepresentativeDTO>> Search(int clientId, string search = null, int? maxResults = null)
        {
            return _representativeService.Search(clientId, search, maxResults);
        }

        /// <summary>
        /// These Calculate methods satisfy the cache-decoration contracts by returning the string
        /// each key object computes.
        /// </summary>
        public string CalculateRegionKey(ClientRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(RepresentativesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateCacheKey(RepresentativeCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        /// <summary>
        /// Example: client 3, representative 7 gives the prefix repr_7_client_3, with the user's
        /// broker id and role also passed to the key.
        /// </summary>
        private string BuildCacheKeyForRepresentative(int clientId, int id)
        {
            return CalculateCacheKey(new RepresentativeCacheKey(clientId,id, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllRepresentatives(int clientId)
        {
            return CalculateCacheKey(new RepresentativesCacheKey(clientId, _userContext.BrokerId, _userContext.Role));
        }

        /// <summary>
        /// The region depends on the client only, so entries for all users of one client share a
        /// region while their cache keys stay distinct.
        /// </summary>
        private string BuildRegionKey(int clientId)
        {
            return CalculateRegionKey(new ClientRegionKey(clientId));
        }
    }
}
