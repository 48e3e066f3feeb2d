/*
 * Exposes localized deal type names through the generic base repository, built with
 * "DealTypeLocales" and a connection string name that defaults to the base's.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.DealAgg;

namespace Melvanex.DataAccess.Repositories.DealAgg
{
    /// <summary>
    /// Localized deal type names, table "dealtypelocales".
    /// </summary>
    public class DealTypeLocaleRepository : Repository<DealTypeLocale>, IDealTypeLocaleRepository
    {
        public DealTypeLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("DealTypeLocales", connectionStringName)
        {
        }
    }
}
