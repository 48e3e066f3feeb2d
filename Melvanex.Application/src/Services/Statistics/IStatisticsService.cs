/*
 * Declares global statistics queries: active, executed and dead deal stats take
 * DealSearchCriteriaDTO, while active tenant stats take ContractSearchCriteriaDTO, so criteria
 * built for deal or contract searches can be reused.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.GlobalStatsAgg;

namespace Melvanex.Application.Services.Statistics
{
    public interface IStatisticsService
    {
        Task<ActiveDealsGlobalStatsDTO> GetGlobalActiveDealsStats(DealSearchCriteriaDTO criteria);
        Task<ExecutedDealsGlobalStatsDTO> GetExecutedDealsStats(DealSearchCriteriaDTO criteria);
        Task<DeadDealsGlobalStatsDTO> GetDeadDealsStats(DealSearchCriteriaDTO criteria);

        Task<ActiveTenantsGlobalStatsDTO> GetActiveTenantsStats(ContractSearchCriteriaDTO searchCriteria);
    }
}
