/*
 * Serves markets through a cache placed in front of MarketService, under the same IMarketService
 * contract. Reads look in the cache first and call the wrapped service only on a miss, then store
 * what it returned. Creates and updates write the returned DTO under that market's key. Every key
 * is built from the current user context's broker and role, so callers of different brokers or
 * roles get separate entries, while all markets share one region. Search and delete go straight to
 * the wrapped service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.MarketAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Market
{
    /// <summary>
    /// Wraps the concrete MarketService and implements ICacheDecorated to turn MarketRegionKey and
    /// MarketCacheKey objects into the string keys the cache provider takes.
    /// </summary>
    public class CachedMarketService : IMarketService,
        ICacheDecorated<MarketRegionKey, MarketCacheKey>
    {
        #region Variables, Properties
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IAppCacheProvider _cacheProvider;
        private readonly MarketService _marketService;
        /// <summary>
        /// Read each time a key is built, so keys follow the current caller's BrokerId and Role.
        /// </summary>
        private readonly IUserContext<int> _userContext;
        #endregion

        #region Ctor

        public CachedMarketService(IAppCacheProvider cacheProvider, MarketService marketService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _marketService = marketService;
            _userContext = userContext;
        }

        #endregion

        #region CreateAsync

        public async Task<MarketDTO> CreateAsync(MarketRequest request)
        {
            Logger.Debug($"CachedMarketService: Creating new market {request.Name}.");

            // The wrapped service runs first and the DTO is cached under the id it returns, so a
            // later GetAsync for that id by a caller of the same broker and role finds it in the
            // cache.
            var dto = await _marketService.CreateAsync(request);

            Logger.Debug($"CachedMarketService: Storing newly created market {dto.Id} to cache");
            _cacheProvider.Add(BuildCacheKeyForMarket(dto.Id), dto, BuildRegionKeyForMarket());

            return dto;
        }

        #endregion

        #region DeleteAsync

        public async Task DeleteAsync(int id)
        {
            Logger.Debug($"CachedMarketService: Deleting market {id}");

            await _marketService.DeleteAsync(id);
        }
        #endregion

        #region GetAllAsync
        
        public async Task<IEnumerable<MarketDTO>> GetAllAsync()
        {
            Logger.Debug($"CachedMarketService: Requesting markets from cache");

            // Built with a null id, whose prefix comes out as "market_" with nothing after it,
            // because a null int? interpolates as empty text; a single market's prefix is for
            // example "market_5".
            var cacheKey = BuildCacheKeyForAllMarkets();
            var regionKey = BuildRegionKeyForMarket();
            // A null result means a miss: the full list is then loaded from the wrapped service
            // and stored under the all-markets key.
            var dtoList = _cacheProvider.Get<IEnumerable<MarketDTO>>(cacheKey, regionKey);

            if (dtoList == null)
            {
                dtoList = await _marketService.GetAllAsync();
                _cacheProvider.Add(cacheKey, dtoList, regionKey);
            }

            return dtoList;
        }
        #endregion

        #region GetAsync

        public async Task<MarketDTO> GetAsync(int id)
        {
            Logger.Debug($"CachedMarketService: Requesting market by Id {id} from cache");

            var cacheKey = BuildCacheKeyForMarket(id);
            var regionKey = BuildRegionKeyForMarket();
            // Same miss rule as GetAllAsync; for id 5 the key's prefix is "market_5".
            var dto = _cacheProvider.Get<MarketDTO>(cacheKey, regionKey);

            if (dto == null)
            {

                dto = await _marketService.GetAsync(id);
                _cacheProvider.Add(cacheKey, dto, regionKey);
            }

            return dto;
        }
        #endregion

        #region Search

        /// <summary>
        /// Not cached: each search goes to the wrapped service, and its task is returned directly
        /// without being awaited here.
        /// </summary>
        public Task<IEnumerable<MarketDTO>> Search(string searchString, int? maxResults)
        {
            return _marketService.Search(searchString, maxResults);
        }

       
        #endregion

        #region UpdateAsync

        public async Task<MarketDTO> UpdateAsync(MarketRequest request)
        {
            Logger.Debug($"CachedMarketService: Updating async market Id {request.Id}, Name = {request.Name}");

            var dto = await _marketService.UpdateAsync(request);

            Logger.Debug($"CachedMarketService: Saving updated market {dto.Id} to cache");

            // Argument order here is key, region, value, factory, unlike Add's key, value, region.
            // The factory ignores the old entry and returns dto, so whether the key existed or not
            // the entry ends up holding the updated market.
            _cacheProvider.AddOrUpdate(BuildCacheKeyForMarket(dto.Id), 
                BuildRegionKeyForMarket(), 
                dto, 
                obj => dto);

            return dto;
        }
        #endregion

        #region ICacheDecorated

        /// <summary>
        /// Returns the key text the key object builds itself; the private Build helpers route every
        /// key through this method and CalculateRegionKey.
        /// </summary>
        public string CalculateCacheKey(MarketCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        public string CalculateRegionKey(MarketRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        private string BuildCacheKeyForMarket(int id)
        {
            return CalculateCacheKey(new MarketCacheKey(id, _userContext.BrokerId, _userContext.Role));
        }

        /// <summary>
        /// Built with no arguments, so every market entry, single or list, lands in the same region
        /// whatever the caller.
        /// </summary>
        private string BuildRegionKeyForMarket()
        {
            return CalculateRegionKey(new MarketRegionKey());
        }

        private string BuildCacheKeyForAllMarkets()
        {
            return CalculateCacheKey(new MarketCacheKey(null, _userContext.BrokerId, _userContext.Role));
        }

        #endregion

    }

    /// <summary>
    /// Cache key for markets; keys vary by id and by the caller's broker and role.
    /// </summary>
    public class MarketCacheKey : CacheKeyBase
    {

        #region Prefix

        /// <summary>
        /// Null for the all-markets key, otherwise the market id.
        /// </summary>
        private readonly int? _id;

        protected override string Prefix => $"market_{_id}";

        #endregion

        #region Constructor
        /// <summary>
        /// Broker and role go to CacheKeyBase; only the id shapes the prefix here.
        /// </summary>
        public MarketCacheKey(int?  id, int? userBrokerId, int? userRoleId) : base(userBrokerId, userRoleId)
        {
            _id = id;
        }
        #endregion
    }
}
