/*
 * Repository for RenewalStrategyLocale rows over the RenewalStrategyLocales table. All reads and
 * writes are inherited from the generic Repository base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.MasterContractAgg;

namespace Melvanex.DataAccess.Repositories.MasterContractAgg
{
    /// <summary>
    /// Localized renewal strategy names, table "renewalstrategylocales".
    /// </summary>
    public class RenewalStrategyLocaleRepository : Repository<RenewalStrategyLocale>, IRenewalStrategyLocaleRepository
    {
        public RenewalStrategyLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("RenewalStrategyLocales", connectionStringName)
        {
        }
    }
}
