/*
 * Declares exports that each return the produced data as a Stream. Four criteria types select the
 * rows: DealSearchCriteriaDTO for active, executed and dead deals, SpaceSearchCriteriaRequest for
 * units and (un)availabilities, ContractSearchCriteriaDTO for in-place, incoming, expired and
 * archived contracts, and MarketplaceClientSearchCriteriaDTO for marketplace clients.
 */
using System.IO;
using System.Threading.Tasks;
using Melvanex.Application.DTO.ContractAgg;
using Melvanex.Application.DTO.DealAgg;
using Melvanex.Application.DTO.MarketplaceAgg;
using Melvanex.Application.DTO.SpaceAgg;
namespace Melvanex.Application.Services.ExportData
{
    public interface IExportDataService
    {
        Task<Stream> ExportActiveDealData(DealSearchCriteriaDTO criteria);
        Task<Stream> ExportExecutedDealData(DealSearchCriteriaDTO criteria);
        Task<Stream> ExportDeadDealData(DealSearchCriteriaDTO criteria);
        Task<Stream> ExportAllUnitsData(SpaceSearchCriteriaRequest criteria);
        Task<Stream> ExportAvailabilitiesData(SpaceSearchCriteriaRequest criteria);
        Task<Stream> ExportUnavailabilitiesData(SpaceSearchCriteriaRequest criteria);

        Task<Stream> ExportInPlaceContractsData(ContractSearchCriteriaDTO criteria);
        Task<Stream> ExportInComingContractsData(ContractSearchCriteriaDTO criteria);
        Task<Stream> ExportExpiredContractsData(ContractSearchCriteriaDTO criteria);
        Task<Stream> ExportArchivedContractsData(ContractSearchCriteriaDTO criteria);

        /// <summary>
        /// Active, past and all-client exports share one criteria type, so only the method called
        /// tells them apart.
        /// </summary>
        Task<Stream> ExportMarkertplaceActiveClientsData(MarketplaceClientSearchCriteriaDTO criteria);
        Task<Stream> ExportMarkertplacePastClientsData(MarketplaceClientSearchCriteriaDTO criteria);
        Task<Stream> ExportMarkertplaceAllClientsData(MarketplaceClientSearchCriteriaDTO criteria);
    }
}
