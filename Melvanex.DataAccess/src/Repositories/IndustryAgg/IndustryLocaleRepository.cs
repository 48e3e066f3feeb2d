/*
 * Repository for IndustryLocale rows over the IndustryLocales table. All operations are inherited
 * from the generic Repository base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.IndustryAgg;

namespace Melvanex.DataAccess.Repositories.IndustryAgg
{
    /// <summary>
    /// Localized industry names, table "industrylocales".
    /// </summary>
    public class IndustryLocaleRepository : Repository<IndustryLocale>, IIndustryLocaleRepository
    {
        public IndustryLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("IndustryLocales", connectionStringName)
        {
        }
    }
}
