using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.DataAccess.Repositories.BrokerAgg
{
    /// <summary>
    /// Brokers.
    /// </summary>
    public interface IBrokerRepository : IRepository<Broker>
    {
    }
}
