/*
 * Declares marketplace client queries: three list methods share MarketplaceClientSearchCriteriaDTO
 * and are told apart only by the method called, while GetMarketplaceClientById returns a
 * FullMarketplaceClientDTO for one id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Application.DTO.MarketplaceAgg;

namespace Melvanex.Application.Services.Marketplace
{
    public interface IMarketplaceClientService
    {
        Task<IEnumerable<MarketplaceClientDTO>> GetMarketplaceActiveClients(
            MarketplaceClientSearchCriteriaDTO request);
        Task<IEnumerable<MarketplaceClientDTO>> GetMarketplacePastClients(
            MarketplaceClientSearchCriteriaDTO request);

        Task<IEnumerable<MarketplaceClientDTO>> GetMarketplaceAllClients(
            MarketplaceClientSearchCriteriaDTO request);

        Task<FullMarketplaceClientDTO> GetMarketplaceClientById(int id);
    }
}
