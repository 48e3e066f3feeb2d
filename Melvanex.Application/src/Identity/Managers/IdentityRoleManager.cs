/*
 * Supplies the role manager that ASP.NET Identity uses, built over a RoleStore that reads and
 * writes roles through the role repository held by the OWIN context.
 */
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Melvanex.Application.Identity.Stores;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.RoleAgg;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.RoleAgg;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Identity.Managers
{
    // Configure the RoleManager used in the application. RoleManager is defined in the ASP.NET Identity core assembly
    public class IdentityRoleManager : RoleManager<Role, int>
    {
        private readonly IRoleStore<Role, int> _roleStore;

        public IdentityRoleManager(IRoleStore<Role, int> roleStore)
            : base(roleStore)
        {
            _roleStore = roleStore;
        }

        /// <summary>
        /// Per-OWIN-context factory. Each call builds a new manager and store around the
        /// IRoleRepository taken from the context, so that repository must be registered in the
        /// context before this factory runs.
        /// </summary>
        public static IdentityRoleManager Create(IdentityFactoryOptions<IdentityRoleManager> options, IOwinContext context)
        {
            return new IdentityRoleManager(new RoleStore(context.Get<IRoleRepository>()));
        }
    }
}
