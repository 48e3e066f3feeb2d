/*
 * Wraps LandlordService with a cache: a newly created landlord is written to the cache under a
 * per-landlord key and region, and landlord lists are read from the cache first and loaded from
 * the inner service only on a miss. Keys come from small key objects. Each key object carries the
 * requested id plus the caller's broker and role from the user context. Region keys group entries
 * either per landlord or for all landlord lists. The public CalculateCacheKey and
 * CalculateRegionKey methods satisfy the two ICacheDecorated interfaces, and the private builders
 * route through them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.LandlordAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.Application.Services.Client;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Landlord
{
    public class CachedLandlordService : ILandlordService, ICacheDecorated<LandlordRegionKey, LandlordCacheKey>,
        ICacheDecorated<LandlordsRegionKey, LandlordsCacheKey>
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly LandlordService _landlordService;
        private readonly IAppCacheProvider _cacheProvider;
        private readonly IUserContext<int> _userContext;

        public CachedLandlordService(LandlordService landlordService, IAppCacheProvider cacheProvider, IUserContext<int> userContext)
        {
            _landlordService = landlordService;
            _cacheProvider = cacheProvider;
            _userContext = userContext;
        }

        public async Task<LandlordShortDTO> CreateAsync(CreateLandlordRequest request)
        {
            Logger.Debug("CachedLandlordService: Creating new landlord");
            var result = await _landlordService.CreateAsync(request);
            Logger.Debug($"CachedLandlordService: Storing newly created landlord {result.Id} to cache");
            // The DTO from the inner service is cached only after the create has finished there;
            // if the inner call throws, nothing is stored.
            _cacheProvider.Add(BuildCacheKeyForLandlord(result.Id), result, BuildRegionKeyForLandlord(result.Id));
            return result;
        }

        public async Task<IEnumerable<LandlordShortDTO>> GetAllAsync(int? brokerId = null)
        {
            Logger.Debug($"CachedLandlordService: Requesting landlords from cache");
            var cacheKey = BuildCacheKeyForAllLandlords(brokerId);
            var regionKey = BuildRegionKeyForAllLandlords();
            var landlords = _cacheProvider.Get<IEnumerable<LandlordShortDTO>>(cacheKey, regionKey);
            // Only a null from the cache counts as a miss, so a cached empty list is returned as
            // it is. On a miss, the loaded list is stored under the same key and region used for
            // the lookup.
            if (landlords == null)
            {
                landlords = await _landlordService.GetAllAsync(brokerId);
                _cacheProvider.Add(cacheKey, landlords, regionKey);
            }
            return landlords;
        }

        /// <summary>
        /// Each of these four methods returns the text its key object exposes, and the overload is
        /// chosen by the key type.
        /// </summary>
        public string CalculateCacheKey(LandlordCacheKey cacheKey) => cacheKey.CacheKey;

        public string CalculateCacheKey(LandlordsCacheKey cacheKey) => cacheKey.CacheKey;

        public string CalculateRegionKey(LandlordsRegionKey regionKey) => regionKey.RegionKey;

        public string CalculateRegionKey(LandlordRegionKey regionKey) => regionKey.RegionKey;

        private string BuildCacheKeyForLandlord(int landlordId)
        {
            // The broker and role come from the user context at call time, not from the landlord
            // just created.
            return CalculateCacheKey(new LandlordCacheKey(landlordId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildCacheKeyForAllLandlords(int? brokerId)
        {
            return CalculateCacheKey(new LandlordsCacheKey(brokerId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForLandlord(int landlordId)
        {
            return CalculateRegionKey(new LandlordRegionKey(landlordId));
        }

        private string BuildRegionKeyForAllLandlords()
        {
            return CalculateRegionKey(new LandlordsRegionKey());
        }
    }

    public class LandlordCacheKey : CacheKeyBase
    {
        private readonly int _landlordId;

        /// <summary>
        /// For landlord 12 the prefix is "landlord_12"; the caller's broker and role go to the base
        /// class separately.
        /// </summary>
        protected override string Prefix => $"landlord_{_landlordId}";

        public LandlordCacheKey(int landlordId, int? userBrokerId, int? userRoleId)
            : base(userBrokerId, userRoleId)
        {
            _landlordId = landlordId;
        }
    }

    public class LandlordsCacheKey : CacheKeyBase
    {
        private readonly int? _brokerId;

        /// <summary>
        /// A null broker id interpolates as an empty string, so the all-brokers list uses the
        /// prefix "landlords_broker_" while broker 4 uses "landlords_broker_4".
        /// </summary>
        protected override string Prefix => $"landlords_broker_{_brokerId}";

        public LandlordsCacheKey(int? brokerId, int? userBrokerId, int? userRoleId) 
            : base(userBrokerId, userRoleId)
        {
            _brokerId = brokerId;
        }
    }
}
