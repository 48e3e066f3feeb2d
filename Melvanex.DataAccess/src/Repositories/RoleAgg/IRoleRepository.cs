using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RoleAgg;

namespace Melvanex.DataAccess.Repositories.RoleAgg
{
    /// <summary>
    /// Roles.
    /// </summary>
    public interface IRoleRepository : IRepository<Role>
    {
    }
}
