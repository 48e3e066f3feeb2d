/*
 * Adapts the role repository to ASP.NET Identity's queryable role store, so the role manager can
 * create, look up, update and delete roles. Each write opens its own repository context, passes it
 * to the repository call and disposes it once that call returns. Lookups go straight to the
 * repository without opening a context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Melvanex.DataAccess.Repositories.RoleAgg;
using Melvanex.Domain.Aggregates.RoleAgg;
using Melvanex.Domain.Specifications;

namespace Melvanex.Application.Identity.Stores
{
    public class RoleStore : IQueryableRoleStore<Role, int>
    {
        private readonly IRoleRepository _roleRepository;

        public RoleStore(IRoleRepository roleRepository)
        {
          _roleRepository = roleRepository;
        }

        /// <summary>
        /// Exposes every role the repository returns for the Any specification as an IQueryable, as
        /// Identity's Roles property requires.
        /// </summary>
        public IQueryable<Role> Roles => _roleRepository.Find(RoleSpecifications.Any()).AsQueryable();

        public Task CreateAsync(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            // The repository call runs and its result is wrapped in a completed task before the
            // using block disposes the context, so awaiting the returned task never reaches a
            // disposed context.
            using (var context = _roleRepository.CreateContext())
            {
                return Task.FromResult(_roleRepository.Insert(role, context));
            }
        }

        public Task DeleteAsync(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            using (var context = _roleRepository.CreateContext())
            {
                // Deletion matches on Id alone; the other fields of the passed role play no part.
                return Task.FromResult(_roleRepository.Delete(RoleSpecifications.ById(role.Id), context));
            }
        }

        public Task<Role> FindByIdAsync(int roleId)
        {
            return _roleRepository.FindByIdAsync(roleId);
        }

        public Task<Role> FindByNameAsync(string roleName)
        {
            // Null, empty or whitespace-only names are rejected with ArgumentNullException instead
            // of being searched for.
            if (String.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            return _roleRepository.FindSingleAsync(RoleSpecifications.ByName(roleName), RoleSpecifications.Sorted.ByName());
        }

        public Task UpdateAsync(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            using (var context = _roleRepository.CreateContext())
            {
                return Task.FromResult(_roleRepository.Update(role, context));
            }
        }

        public void Dispose()
        {
        }

    }
}
