using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RoleAgg;

namespace Melvanex.DataAccess.Repositories.RoleAgg
{
    /// <summary>
    /// Localized role names.
    /// </summary>
    public interface IRoleLocaleRepository : IRepository<RoleLocale>
    {
    }
}
