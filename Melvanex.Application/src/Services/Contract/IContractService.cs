/*
 * Declares asynchronous contract lookups, searches, statistics and updates; FindByCriteriaAsync,
 * GetStatsByCriteriaAsync and GetStatsByIndustry all take ContractSearchCriteriaDTO, so one
 * criteria object can drive both a result list and its statistics.
 */
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.IndustryStatsAgg;
using Melvanex.Application.DTO.MasterContractAgg;

namespace Melvanex.Application.Services.Contract
{
    public interface IContractService
    {
        /// <summary>
        /// Creation returns a MasterContractDTO rather than a ContractDTO.
        /// </summary>
        Task<MasterContractDTO> CreateAsync(CreateContractRequest request);
        Task<ContractDTO> GetAsync(int contractId);
        Task<ContractFullDTO> GetFullAsync(int contractId);
        Task<ContractSearchResultDTO> FindByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria);
        Task<ContractStatsDTO> GetStatsByCriteriaAsync(ContractSearchCriteriaDTO searchCriteria);
        Task<ContractDTO> UpdateSpaceContractAsync(UpdateSpaceContractRequest request);
        Task<IndustryStatsDTO> GetStatsByIndustry(ContractSearchCriteriaDTO searchCriteria);
    }
}
