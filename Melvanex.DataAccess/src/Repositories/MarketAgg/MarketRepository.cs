using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MarketAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.MarketAgg
{
    /// <summary>
    /// Markets, table "markets"; assets name their market by "marketid".
    /// </summary>
    public class MarketRepository : Repository<Market>, IMarketRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public MarketRepository(string connectionStringName = DefaultConnectionName)
            : base("Markets", connectionStringName)
        {
        }

        /// <summary>
        /// True while no asset lies in the market.
        /// </summary>
        public async Task<bool> IsPossibleToDelete(int marketId)
        {
            return !await QueryFirstOrDefaultAsync<bool>(
                "SELECT EXISTS (SELECT 1 FROM assets WHERE marketid = @marketId)", new { marketId }).ConfigureAwait(false);
        }

        /// <summary>
        /// Markets whose name contains the text, by name; at most maxResults when given.
        /// </summary>
        public Task<IEnumerable<Market>> Search(string searchString, int? maxResults)
        {
            Logger.Debug($"MarketRepository: searching markets for '{searchString}'");
            var pattern = SpecificationSql.ContainsPattern(searchString);
            return QueryAsync<Market>(
                "SELECT * FROM markets WHERE name ILIKE @pattern ORDER BY name LIMIT @maxResults", new { pattern, maxResults });
        }

        /// <summary>
        /// The markets the broker's assets lie in (any broker's for null), by name.
        /// </summary>
        public Task<IEnumerable<Market>> GetAssetsMarkets(int? brokerId)
        {
            return QueryAsync<Market>(
                @"SELECT m.* FROM markets m
                  WHERE EXISTS (SELECT 1 FROM assets a WHERE a.marketid = m.id AND (@brokerId IS NULL OR a.brokerid = @brokerId))
                  ORDER BY m.name",
                new { brokerId });
        }
    }
}
