using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RepresentativeAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.RepresentativeAgg
{
    /// <summary>
    /// Contacts of clients, table "representatives"; a null broker id means any broker.
    /// </summary>
    public class RepresentativeRepository : Repository<Representative>, IRepresentativeRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public RepresentativeRepository(string connectionStringName = DefaultConnectionName)
            : base("Representatives", connectionStringName)
        {
        }

        /// <summary>
        /// The client's contacts whose name, email or position contains the search text (all of
        /// them without one), by name, at most maxResults (all when null).
        /// </summary>
        public Task<IEnumerable<Representative>> Search(int clientId, string search, int? brokerId, int? maxResults)
        {
            Logger.Debug($"RepresentativeRepository: searching contacts of client {clientId} for '{search}'");
            var pattern = SpecificationSql.ContainsPattern(search);
            return QueryAsync<Representative>(
                @"SELECT * FROM representatives
                  WHERE clientid = @clientId
                    AND (name ILIKE @pattern OR email ILIKE @pattern OR position ILIKE @pattern)
                    AND (@brokerId IS NULL OR brokerid = @brokerId)
                  ORDER BY name
                  LIMIT @maxResults",
                new { clientId, pattern, brokerId, maxResults });
        }
    }
}
