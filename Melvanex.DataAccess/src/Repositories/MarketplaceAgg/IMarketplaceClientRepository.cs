/*
 * Marketplace views of clients: active, past or all clients with deal count, total area and last
 * update. They are filtered by broker, industry, asset, market and city, then sorted and paged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.Domain.Aggregates.MarketplaceAgg;

namespace Melvanex.DataAccess.Repositories.MarketplaceAgg
{
    /// <summary>
    /// Clients seen as a marketplace; pageSize 0 returns all.
    /// </summary>
    public interface IMarketplaceClientRepository
    {
        Task<IEnumerable<MarketplaceClient>> GetMarketplaceActiveClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0);

        /// <summary>
        /// Past clients have undeleted deals but none of them active, and all their deals are
        /// counted.
        /// </summary>
        Task<IEnumerable<MarketplaceClient>> GetMarketplacePastClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0);

        /// <summary>
        /// Includes clients with no deals, since deals are left-joined and HAVING is true.
        /// </summary>
        Task<IEnumerable<MarketplaceClient>> GetMarketplaceAllClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0);

        Task<MarketplaceClient> GetMarketplaceClientById(int? brokerId, int id, int localeId);
    }
}
