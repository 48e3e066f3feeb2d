using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.Services.Cache;
using Melvanex.Application.Services.Cache.Regions;
using Melvanex.DataAccess;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Cache.Base;
using Melvanex.Infrastructure.Logging;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.DealDeadOutcome
{
    /// <summary>
    /// Cache decorator over DealDeadOutcomeService. Entries are keyed by the user's locale, broker
    /// and role, so only users sharing all three get the same cached list.
    /// </summary>
    public class CachedDealDeadOutcomeService : IDealDeadOutcomeService, ICacheDecorated<DealDeadOutcomesRegionKey, DealDeadOutcomesCacheKey>
    {
        private readonly IAppCacheProvider _cacheProvider;
        private readonly DealDeadOutcomeService _dealDeadOutcomeService;
        private readonly IUserContext<int> _userContext;
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public CachedDealDeadOutcomeService(IAppCacheProvider cacheProvider, DealDeadOutcomeService dealDeadOutcomeService, IUserContext<int> userContext)
        {
            _cacheProvider = cacheProvider;
            _dealDeadOutcomeService = dealDeadOutcomeService;
            _userContext = userContext;
        }

        public async Task<IEnumerable<DealDeadStageOutcomeDTO>> GetLocalizedDealDeadStageOutcomes()
        {
            Logger.Debug("CachedDealDeadOutcomeService: Requesting deal dead stage outcomes from cache");
            string cacheKey = BuildCacheKeyForAllDealDeadOutcomes();
            string regionKey = BuildRegionKeyForAllDealDeadOutcomes();
            // A null result means a miss. An empty list that was cached counts as a hit, so an
            // empty result is not fetched again.
            IEnumerable<DealDeadStageOutcomeDTO> dealDeadStageOutcomes = _cacheProvider.Get<IEnumerable<DealDeadStageOutcomeDTO>>(cacheKey, regionKey);
            if (dealDeadStageOutcomes == null)
            {
                // On a miss the permission check runs inside the inner service. A hit returns a
                // list that a caller of the same broker and role was allowed to fill.
                dealDeadStageOutcomes = await _dealDeadOutcomeService.GetLocalizedDealDeadStageOutcomes();
                _cacheProvider.Add(cacheKey, dealDeadStageOutcomes, regionKey);
            }
            return dealDeadStageOutcomes;
        }

        public string CalculateRegionKey(DealDeadOutcomesRegionKey regionKey)
        {
            return regionKey.RegionKey;
        }

        public string CalculateCacheKey(DealDeadOutcomesCacheKey cacheKey)
        {
            return cacheKey.CacheKey;
        }

        private string BuildCacheKeyForAllDealDeadOutcomes()
        {
            // Broker and role are part of the key, so callers with other rights never share an
            // entry.
            return CalculateCacheKey(new DealDeadOutcomesCacheKey(_userContext.LocaleId, _userContext.BrokerId, _userContext.Role));
        }

        private string BuildRegionKeyForAllDealDeadOutcomes()
        {
            // All locales share one region. Clearing that region drops every locale's list
            // together.
            return CalculateRegionKey(new DealDeadOutcomesRegionKey());
        }
    }
}
