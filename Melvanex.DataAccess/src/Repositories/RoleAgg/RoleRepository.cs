/*
 * Gives Role rows the shared base repository behaviour, naming them "Roles" to the base.
 */
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.RoleAgg;

namespace Melvanex.DataAccess.Repositories.RoleAgg
{
    /// <summary>
    /// Roles, table "roles".
    /// </summary>
    public class RoleRepository : Repository<Role>, IRoleRepository
    {
        /// <summary>
        /// Defaults to the base's default connection name.
        /// </summary>
        public RoleRepository(string connectionStringName = DefaultConnectionName)
            : base("Roles", connectionStringName)
        {
        }
    }
}
