/*
 * Returns global statistics for active, executed and dead deals and for active tenants. Each
 * method logs a debug line and passes the current user's broker id, together with filter fields
 * copied from the search criteria, to one statistics repository call. The domain result is then
 * mapped to its matching DTO through the type adapter. The three deal methods share one filter
 * list; the tenant method takes contract criteria and a different argument order.
 */
using System.Threading.Tasks;
using Melvanex.Application.Context;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;
using Melvanex.Application.Security;
using Melvanex.Application.TypeAdapter;
using Melvanex.Domain.Aggregates.StatisticsAgg;
using Melvanex.DataAccess.Repositories.StatisticsAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.Application.Services.Statistics
{
    public class StatisticsService : IStatisticsService
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();
        private readonly IStatisticsRepository _statisticsRepository;
        private readonly ISecurityService _securityService;
        private readonly IUserContext<int> _userContext;
        private readonly ITypeAdapter _typeAdapter;

        public StatisticsService(IStatisticsRepository statisticsRepository, ISecurityService securityService, IUserContext<int> userContext, ITypeAdapter typeAdapter)
        {
            _statisticsRepository = statisticsRepository;
            _securityService = securityService;
            _userContext = userContext;
            _typeAdapter = typeAdapter;
        }

        /// <summary>
        /// Criteria members are read directly, so a null criteria throws when its first member is
        /// read.
        /// </summary>
        public async Task<ActiveDealsGlobalStatsDTO> GetGlobalActiveDealsStats(DealSearchCriteriaDTO criteria)
        {
            Logger.Debug("StatisticsService: Getting Active Deals Global Stats");

            // Broker id comes from the user context, not from the criteria, so the criteria cannot
            // choose which broker the statistics cover.
            var result = await _statisticsRepository.GetActiveDealsGlobalStats(_userContext.BrokerId, criteria.SpaceTypes, criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.Cities, criteria.Markets, criteria.LeadUsers, criteria.DealTypes);
            return _typeAdapter.Create<ActiveDealsGlobalStats, ActiveDealsGlobalStatsDTO>(result);
        }

        /// <summary>
        /// Same filter arguments as the active deals call; only the repository method and the
        /// result types differ.
        /// </summary>
        public async Task<ExecutedDealsGlobalStatsDTO> GetExecutedDealsStats(DealSearchCriteriaDTO criteria)
        {
            Logger.Debug("StatisticsService: Getting Executed Deals Global Stats");

            var result = await _statisticsRepository.GetExecutedDealsGlobalStats(_userContext.BrokerId, criteria.SpaceTypes, criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.Cities, criteria.Markets, criteria.LeadUsers, criteria.DealTypes);
            return _typeAdapter.Create<ExecutedDealsGlobalStats, ExecutedDealsGlobalStatsDTO>(result);
        }

        /// <summary>
        /// Same filter arguments again, here for dead deals.
        /// </summary>
        public async Task<DeadDealsGlobalStatsDTO> GetDeadDealsStats(DealSearchCriteriaDTO criteria)
        {
            Logger.Debug("StatisticsService: Getting Dead Deals Global Stats");

            var result = await _statisticsRepository.GetDeadDealsGlobalStats(_userContext.BrokerId, criteria.SpaceTypes, criteria.Industries, criteria.AreaFrom, criteria.AreaTo, criteria.AssetIds, criteria.Cities, criteria.Markets, criteria.LeadUsers, criteria.DealTypes);
            return _typeAdapter.Create<DeadDealsGlobalStats, DeadDealsGlobalStatsDTO>(result);
        }

        /// <summary>
        /// Takes contract criteria rather than deal criteria; its price, expiry and start ranges
        /// replace the deal area range.
        /// </summary>
        public async Task<ActiveTenantsGlobalStatsDTO> GetActiveTenantsStats(ContractSearchCriteriaDTO searchCriteria)
        {
            Logger.Debug("StatisticsService: Getting In-Place or InComing Tenants Global Stats");

            // Asset ids come before the broker id here, unlike in the deal methods, and Status is
            // cast to int before it is passed. Industires is passed under the name the criteria
            // uses.
            var result = await _statisticsRepository.GetActiveTenantsGlobalStats(searchCriteria.AssetIds, _userContext.BrokerId, (int)searchCriteria.Status, searchCriteria.InPlacePriceFrom, searchCriteria.InPlacePriceTo, searchCriteria.ExpiresFrom, searchCriteria.ExpiresTo, searchCriteria.StartsFrom, searchCriteria.StartsTo,
                searchCriteria.Name, searchCriteria.Towers, searchCriteria.OfficeTypes, searchCriteria.Industires, searchCriteria.Cities, searchCriteria.Markets);
            return _typeAdapter.Create<ActiveTenantsGlobalStats, ActiveTenantsGlobalStatsDTO>(result);
        }
    }
}
