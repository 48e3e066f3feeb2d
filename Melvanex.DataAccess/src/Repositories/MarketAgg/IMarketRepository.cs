/*
 * Market repository adding a deletion check, a name search and a list of markets that hold assets.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MarketAgg;

namespace Melvanex.DataAccess.Repositories.MarketAgg
{
    /// <summary>
    /// Markets.
    /// </summary>
    public interface IMarketRepository : IRepository<Market>
    {
        Task<bool> IsPossibleToDelete(int marketId);

        /// <summary>
        /// MarketRepository matches with ILIKE. A null maxResults gives LIMIT NULL, which
        /// PostgreSQL treats as no limit.
        /// </summary>
        Task<IEnumerable<Market>> Search(string searchString, int? maxResults);

        Task<IEnumerable<Market>> GetAssetsMarkets(int? brokerId);
    }
}
