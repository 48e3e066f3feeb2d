/*
 * Declares the deal workflow as one contract: creation, search, updates, options, contacts,
 * documents, stages, history and dashboard statistics. FillDealsStages, GetTopDeals and
 * BuildHistoryRecord take domain types (Deal, DealStages, MultiChange) rather than DTOs, so
 * callers must reference the domain assembly.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.UserAgg;
using Melvanex.DataAccess.ServiceAgents.File;
using Melvanex.Domain.Aggregates.DealAgg;
using Melvanex.Domain.Aggregates.JournalAgg;

namespace Melvanex.Application.Services.Deal
{
    using Deal = Melvanex.Domain.Aggregates.DealAgg.Deal;

    public interface IDealService
    {
        Task<DealDTO> CreateAsync(CreateDealRequest request);
        Task<DealSearchResponse> FindByCriteria(DealSearchCriteriaDTO criteria);
        Task<DealFullDTO> GetFullAsync(int id);
        /// <summary>
        /// Takes the option id first and the deal id second, the reverse of GetDocument's order;
        /// both are int, so a swapped call still compiles.
        /// </summary>
        Task DeleteOption(int id, int dealId);

        Task<IEnumerable<DealOptionDTO>> UpdateOptions(int dealId, IEnumerable<DealOptionDTO> options);
        Task AddContact(int dealId, int representativeId);
        Task RemoveContact(int dealId, int representativeId);
        Task<DealFullDTO> UpdateAsync(UpdateDealDetailsRequest request);

        Task<DocumentFile> GetDocument(int dealId, int attachmentId);
        Task<DealAttachmentDTO> UploadDocument(int dealId, int documentTypeId, DocumentFile attachmentFile);

        Task SetStage(int dealId, int stageId);
        Task<DealDeadStageInformationDTO> MakeDeadDeal(int dealId, DealDeadStageRequest request);
        Task<IEnumerable<DealHistoryDTO>> GetHistoryAsync(int dealId);
        /// <summary>
        /// Argument order here (markets, cities, assets) differs from GetDealStagesStats (assets,
        /// markets, cities); swapping the two int arrays would still compile.
        /// </summary>
        Task<DealsViewingStatsDTO> GetDealsViewingStats(int[] marketIds, string[] cities, int[] assetIds);
        Task DeleteAsync(int id);
        Task<DealsStagesStatsDTO> GetDealStagesStats(int[] assetIds, int[] marketIds, string[] cities);

        /// <summary>
        /// Deal is the alias declared in this namespace; without it, the name would resolve to the
        /// Services.Deal namespace instead of the domain type.
        /// </summary>
        void FillDealsStages(Deal deal, DealStages originalDealStage);
        Task<IEnumerable<DealSearchItemDTO>> GetTopDeals(IList<DealStages> dealStages);
        Task<IEnumerable<RecentDealItemDTO>> GetRecentDeals();
        Task<IEnumerable<DealActivitiesStatsItemDTO>> GetActivityStats();
        Task<IEnumerable<UserDTO>> GetDealLeadUsers();
        Task<DealHistoryDTO> BuildHistoryRecord(MultiChange change, int localeId);
    }
}
