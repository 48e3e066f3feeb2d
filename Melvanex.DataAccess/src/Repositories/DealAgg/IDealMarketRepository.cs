using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Markets a deal looks in.
    /// </summary>
    public interface IDealMarketRepository : IRepository<DealMarket>
    {
    }
}
