using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.DataAccess.Repositories.UserAgg
{
    /// <summary>
    /// Users.
    /// </summary>
    public interface IUserRepository : IRepository<User>
    {
        Task<User> FindByEmailAsync(string email);

        /// <summary>
        /// Gives the user the named role.
        /// </summary>
        Task SetUserRole(User user, string roleName, IDbContext context);

        /// <summary>
        /// The name of the user's role.
        /// </summary>
        string GetUserRole(User user);
    }
}
