/*
 * Reads a broker's clients from PostgreSQL, either through the base class's specification queries
 * or through SQL written here. FindFullClientByIdForBrokerAsync builds on FindByIdForBrokerAsync.
 * FindClientAssetIds follows master contracts and their contracts to the spaces that a client
 * leases.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.ClientAgg;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Domain.Specifications;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.ClientAgg
{
    /// <summary>
    /// Clients, table "clients"; a null broker id means any broker.
    /// </summary>
    public class ClientRepository : Repository<Client>, IClientRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public ClientRepository(string connectionStringName = DefaultConnectionName)
            : base("Clients", connectionStringName)
        {
        }

        public Task<IEnumerable<Client>> FindAllByBrokerIdAsync(int? brokerId)
        {
            return FindAsync(Specification.All().AndIfValue("BrokerId", brokerId), new Ordering("Name"));
        }

        public Task<Client> FindByIdForBrokerAsync(int id, int? brokerId)
        {
            return FindSingleAsync(Specification.Where("Id", id).AndIfValue("BrokerId", brokerId));
        }

        public async Task<Client> FindFullClientByIdForBrokerAsync(int id, int? brokerId)
        {
            // The broker check happens only in this first lookup; representatives are then loaded
            // by client id alone. A null client is returned as it is, without a second query.
            var client = await FindByIdForBrokerAsync(id, brokerId).ConfigureAwait(false);
            if (client != null)
            {
                client.Representatives = (await QueryAsync<Representative>(
                    "SELECT * FROM representatives WHERE clientid = @id ORDER BY name", new { id }).ConfigureAwait(false)).ToList();
            }

            return client;
        }

        public Task<IEnumerable<Client>> Search(string searchString, int? brokerId, int? maxResults)
        {
            Logger.Debug($"ClientRepository: searching clients for '{searchString}'");
            // ContainsPattern turns the search text into the ILIKE pattern, which is matched
            // case-insensitively against name or short name. A null maxResults gives LIMIT NULL,
            // which PostgreSQL treats as no limit. The debug log records the raw search text.
            var pattern = SpecificationSql.ContainsPattern(searchString);
            return QueryAsync<Client>(
                @"SELECT * FROM clients
                  WHERE (name ILIKE @pattern OR shortname ILIKE @pattern)
                    AND (@brokerId IS NULL OR brokerid = @brokerId)
                  ORDER BY name
                  LIMIT @maxResults",
                new { pattern, brokerId, maxResults });
        }

        /// <summary>
        /// The assets in which the client rents spaces.
        /// </summary>
        public IEnumerable<int> FindClientAssetIds(int clientId)
        {
            // Runs synchronously, unlike the other methods here. DISTINCT lists each asset once,
            // and no date or archive condition applies, so past leases count too.
            return Query<int>(
                @"SELECT DISTINCT s.assetid
                  FROM mastercontracts m
                  JOIN contracts c ON c.mastercontractid = m.id
                  JOIN spaces s ON s.id = c.spaceid
                  WHERE m.clientid = @clientId",
                new { clientId });
        }
    }
}
