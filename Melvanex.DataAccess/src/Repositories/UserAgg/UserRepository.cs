/*
 * Reads users by email and sets or reads each user's single role, which is looked up in the roles
 * table by name or by id. A role change runs both its lookup and its update through the caller's
 * database context.
 */
using System;
using System.Threading.Tasks;
using Melvanex.DataAccess.Base;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Infrastructure.Logging.Base;

namespace Melvanex.DataAccess.Repositories.UserAgg
{
    /// <summary>
    /// Users, table "users". The username column is written from User.UserName, which is the
    /// email; each user has exactly one role (roleid).
    /// </summary>
    public class UserRepository : Repository<User>, IUserRepository
    {
        private static readonly ILogger Logger = LoggerFactory.CreateLog();

        public UserRepository(string connectionStringName = DefaultConnectionName)
            : base("Users", connectionStringName)
        {
        }

        /// <summary>
        /// The user with the email, ignoring case, or null.
        /// </summary>
        public Task<User> FindByEmailAsync(string email)
        {
            // Both sides are lowercased, so the match ignores case, and if several rows match, the
            // lowest id wins.
            return QueryFirstOrDefaultAsync<User>(
                "SELECT * FROM users WHERE lower(email) = lower(@email) ORDER BY id LIMIT 1", new { email });
        }

        public async Task SetUserRole(User user, string roleName, IDbContext context)
        {
            var roleId = await QueryFirstOrDefaultAsync<int?>(
                "SELECT id FROM roles WHERE name = @roleName", new { roleName }, context).ConfigureAwait(false);
            // An unknown role name throws before any update is made.
            if (roleId == null)
            {
                throw new InvalidOperationException($"Role '{roleName}' does not exist");
            }

            Logger.Debug($"UserRepository: setting role {roleName} of user {user.Id}");
            await ExecuteAsync("UPDATE users SET roleid = @roleId WHERE id = @id", new { roleId, id = user.Id }, context).ConfigureAwait(false);
            // The in-memory user changes only after the update has run, so it stays as it was if
            // the update throws.
            user.RoleId = roleId.Value;
        }

        public string GetUserRole(User user)
        {
            // Runs synchronously outside any context and returns null when no role has the user's
            // RoleId.
            return QueryFirstOrDefault<string>("SELECT name FROM roles WHERE id = @RoleId", new { user.RoleId });
        }
    }
}
