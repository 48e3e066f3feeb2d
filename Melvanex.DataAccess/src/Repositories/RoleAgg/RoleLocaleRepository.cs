using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RoleAgg;

namespace Melvanex.DataAccess.Repositories.RoleAgg
{
    /// <summary>
    /// Localized role names, table "rolelocales"; reads also offer the name as "value", which
    /// RoleLocaleSpecifications.Sorted.ByValue orders by.
    /// </summary>
    public class RoleLocaleRepository : Repository<RoleLocale>, IRoleLocaleRepository
    {
        public RoleLocaleRepository(string connectionStringName = DefaultConnectionName)
            : base("RoleLocales", connectionStringName)
        {
        }

        protected override string Source => "(SELECT *, name AS value FROM rolelocales) AS rolelocales";
    }
}
