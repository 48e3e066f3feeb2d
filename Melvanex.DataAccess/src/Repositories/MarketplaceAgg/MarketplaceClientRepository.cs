using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MarketplaceAgg;

namespace Melvanex.DataAccess.Repositories.MarketplaceAgg
{
    /// <summary>
    /// Clients with their undeleted deals (tables deals, dealoptions, dealoptionobjects,
    /// assetobjects, dealmarkets): active clients have deals in the Inquiry, Viewing,
    /// Negotiation or UnderOffer stage (1, 2, 3, 6) that are not dead and count those; past clients have deals, none active, and count all;
    /// "all" lists every client with all its deals. A deal's area is its discrete area, else its
    /// maximum, else its minimum; LastUpdated is the latest date recorded on the deals. The asset
    /// and market filters keep clients with a deal offered in those assets or markets; the city
    /// filter is the client's city. A null broker id means any broker.
    /// </summary>
    public class MarketplaceClientRepository : RepositoryBase, IMarketplaceClientRepository
    {
        private const string ActiveStages = "d.dealstageid IN (1, 2, 3, 6) AND d.datedead IS NULL";

        public MarketplaceClientRepository(string connectionStringName = DefaultConnectionName)
            : base(connectionStringName)
        {
        }

        public Task<IEnumerable<MarketplaceClient>> GetMarketplaceActiveClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            return Search(ActiveStages, "COUNT(d.id) > 0", brokerId, null, industries, assets, localeId, markets, cities, sortBy, sortDirection, pageNumber, pageSize);
        }

        public Task<IEnumerable<MarketplaceClient>> GetMarketplacePastClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            return Search("true", $"COUNT(d.id) > 0 AND NOT COALESCE(bool_or({ActiveStages}), false)", brokerId, null, industries, assets, localeId, markets, cities, sortBy, sortDirection, pageNumber, pageSize);
        }

        public Task<IEnumerable<MarketplaceClient>> GetMarketplaceAllClients(int? brokerId, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            return Search("true", "true", brokerId, null, industries, assets, localeId, markets, cities, sortBy, sortDirection, pageNumber, pageSize);
        }

        public async Task<MarketplaceClient> GetMarketplaceClientById(int? brokerId, int id, int localeId)
        {
            return (await Search("true", "true", brokerId, id, null, null, localeId, null, null, null, 0).ConfigureAwait(false)).FirstOrDefault();
        }

        /// <summary>
        /// The clients whose deals meeting dealCondition (constant SQL over deals d) meet having.
        /// </summary>
        private Task<IEnumerable<MarketplaceClient>> Search(string dealCondition, string having, int? brokerId, int? id, int[] industries, int[] assets, int localeId, int[] markets, string[] cities, string sortBy, int sortDirection, int pageNumber = 0, int pageSize = 0)
        {
            var parameters = new DynamicParameters(new { brokerId, id, localeId })
                .AddList("industries", industries).AddList("assets", assets).AddList("markets", markets).AddList("cities", cities);
            var sql = $@"SELECT * FROM (
                           SELECT cl.id, cl.name AS TenantName, cl.shortname AS TenantShortName, i.display AS IndustryName, cl.location,
                                  COUNT(d.id)::int AS DealsNumber,
                                  SUM(COALESCE(d.rentableareadiscrete, d.rentableareamax, d.rentableareamin)) AS TotalArea,
                                  MAX(GREATEST(d.datecreated, d.dateexecuted, d.datedead, d.lastsetinquirystageat, d.lastsetviewingstageat,
                                               d.lastsetnegotiatingstageat, d.lastsetunderofferstageat, d.lastsetexecutedstageat)) AS LastUpdated
                           FROM clients cl
                           LEFT JOIN industrylocales i ON i.id = cl.industryid AND i.localeid = @localeId
                           LEFT JOIN deals d ON d.clientid = cl.id AND NOT d.isdeleted AND {dealCondition}
                           WHERE (@brokerId IS NULL OR cl.brokerid = @brokerId)
                             AND (@id IS NULL OR cl.id = @id)
                             AND (@noindustries OR cl.industryid = ANY(@industries))
                             AND (@nocities OR cl.location->>'City' = ANY(@cities))
                             AND (@noassets OR EXISTS (SELECT 1 FROM deals ad
                                   JOIN dealoptions o ON o.dealid = ad.id
                                   JOIN dealoptionobjects oo ON oo.dealoptionid = o.id
                                   JOIN assetobjects ao ON ao.id = oo.assetobjectid
                                   WHERE ad.clientid = cl.id AND NOT ad.isdeleted AND ao.assetid = ANY(@assets)))
                             AND (@nomarkets OR EXISTS (SELECT 1 FROM deals md
                                   JOIN dealmarkets dm ON dm.dealid = md.id
                                   WHERE md.clientid = cl.id AND NOT md.isdeleted AND dm.marketid = ANY(@markets)))
                           GROUP BY cl.id, i.display
                           HAVING {having}) r"
                + SearchSql.OrderAndPage<MarketplaceClient>(sortBy, sortDirection, pageNumber, pageSize, "TenantName", parameters);
            return QueryAsync<MarketplaceClient>(sql, parameters);
        }
    }
}
