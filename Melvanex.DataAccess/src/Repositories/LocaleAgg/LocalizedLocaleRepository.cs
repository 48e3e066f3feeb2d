/*
 * Repository for LocalizedLocale rows over the LocalizedLocales table. All reads and writes come
 * from the generic Repository base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.LocaleAgg;

namespace Melvanex.DataAccess.Repositories.LocaleAgg
{
    /// <summary>
    /// Locale names in each locale, table "localizedlocales".
    /// </summary>
    public class LocalizedLocaleRepository : Repository<LocalizedLocale>, ILocalizedLocaleRepository
    {
        public LocalizedLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("LocalizedLocales", connectionStringName)
        {
        }
    }
}
