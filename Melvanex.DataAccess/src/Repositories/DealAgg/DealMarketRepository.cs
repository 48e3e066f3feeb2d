using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Markets a deal looks in, table "dealmarkets".
    /// </summary>
    public class DealMarketRepository : Repository<DealMarket>, IDealMarketRepository
    {
        public DealMarketRepository(string connectionStringName = DefaultConnectionName)
            : base("DealMarkets", connectionStringName)
        {
        }
    }
}
