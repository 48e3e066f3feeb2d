/*
 * Gives generic repository access to the brokers in the Brokers table.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.BrokerAgg;

namespace Melvanex.DataAccess.Repositories.BrokerAgg
{
    /// <summary>
    /// Brokers, table "brokers" (Location as jsonb).
    /// </summary>
    public class BrokerRepository : Repository<Broker>, IBrokerRepository
    {
        /// <summary>
        /// Passes only the table name and the connection name to the base.
        /// </summary>
        public BrokerRepository(string connectionStringName = DefaultConnectionName)
            : base("Brokers", connectionStringName)
        {
        }
    }
}
