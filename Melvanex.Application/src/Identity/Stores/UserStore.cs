/*
 * Implements the ASP.NET Identity user store interfaces over the user repository, so UserManager
 * can find, create, update and delete users and manage passwords, email, security stamps, roles
 * and lockout. Operations that reach the database open a repository context per call and dispose
 * it once the repository call returns. The password, email, stamp and lockout setters change only
 * the in-memory User; nothing is stored until CreateAsync or UpdateAsync runs. Each user holds one
 * role, read and written through the repository, and two-factor authentication is always reported
 * as off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Melvanex.DataAccess.Base;
using Melvanex.DataAccess.Repositories.UserAgg;
using Melvanex.Domain.Aggregates.RoleAgg;
using Melvanex.Domain.Aggregates.UserAgg;
using Melvanex.Domain.Specifications;

namespace Melvanex.Application.Identity.Stores
{
    public class UserStore : IUserPasswordStore<User, int>,
        IUserEmailStore<User, int>,
        IUserSecurityStampStore<User, int>,
        IUserRoleStore<User, int>,
        IUserLockoutStore<User, int>,
        IQueryableUserStore<User, int>,
        IUserTwoFactorStore<User, int>
    {
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Set by the first Dispose call; later calls find it true and do nothing more.
        /// </summary>
        private bool _disposedValue;

        public UserStore(IUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        public IQueryable<User> Users
        {
            // Every user the repository returns for the Any specification, exposed as an
            // IQueryable for Identity's Users property.
            get { return _userRepository.Find(UserSpecifications.Any()).AsQueryable(); }
        }

        public Task CreateAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // SQL Server's datetime type cannot hold dates before 1753. A lockout end below that
            // floor, such as the year-1 default of an unset DateTimeOffset, is therefore raised to
            // it before the insert.
            var mssqlMinDate = new DateTimeOffset(1753, 1, 1, 0, 0, 0, TimeSpan.FromHours(0));
            if (user.LockoutEndDateUtc < mssqlMinDate)
                user.LockoutEndDateUtc = mssqlMinDate;

            // The insert runs and its result is wrapped before the context is disposed, so the
            // returned task is already complete.
            using (IDbContext context = _userRepository.CreateContext())
            {
                return Task.FromResult(_userRepository.Insert(user, context));
            }
        }

        public Task DeleteAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            using (var context = _userRepository.CreateContext())
            {
                // Deletion matches on Id alone; the other fields of the passed user play no part.
                return Task.FromResult(_userRepository.Delete(UserSpecifications.ById(user.Id), context));
            }
        }

        public Task<User> FindByIdAsync(int userId)
        {
            return _userRepository.FindByIdAsync(userId);
        }

        public Task<User> FindByNameAsync(string userName)
        {
            // Null, empty or whitespace-only names are rejected with ArgumentNullException instead
            // of being looked up.
            if (String.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentNullException("userName");
            }

            return _userRepository.FindSingleAsync(UserSpecifications.ByUserName(userName), UserSpecifications.Sorted.ByUserName());
        }

        public Task UpdateAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            using (var context = _userRepository.CreateContext())
            {
                return Task.FromResult(_userRepository.Update(user, context));
            }
        }

        public Task SetPasswordHashAsync(User user, string passwordHash)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Only the in-memory user changes here; the hash reaches the database when CreateAsync
            // or UpdateAsync is called.
            user.PasswordHash = passwordHash;
            return Task.FromResult(0);
        }

        public Task<string> GetPasswordHashAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.PasswordHash);
        }

        public Task<bool> HasPasswordAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // A null or empty hash counts as having no password, for example for a user created
            // without one.
            return Task.FromResult(!string.IsNullOrEmpty(user.PasswordHash));
        }

        public Task SetEmailAsync(User user, string email)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            user.Email = email;
            return Task.FromResult(0);
        }

        public Task<string> GetEmailAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.Email);
        }

        public Task<bool> GetEmailConfirmedAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.EmailConfirmed);
        }

        public Task SetEmailConfirmedAsync(User user, bool confirmed)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            user.EmailConfirmed = confirmed;
            return Task.FromResult(0);
        }

        public Task<User> FindByEmailAsync(string email)
        {
            // UserValidator's unique-email check relies on this lookup. A blank email throws here
            // instead of returning null.
            if (String.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException("email");
            }

            return _userRepository.FindSingleAsync(UserSpecifications.ByEmail(email), UserSpecifications.Sorted.ByEmail());
        }

        public Task SetSecurityStampAsync(User user, string stamp)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // The stamp stays in memory until UpdateAsync. A new stamp lets Identity reject
            // cookies issued under the old one.
            user.SecurityStamp = stamp;
            return Task.FromResult(0);
        }

        public Task<string> GetSecurityStampAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.SecurityStamp);
        }

        public async Task AddToRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (String.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentNullException("roleName");
            }
            using (var context = _userRepository.CreateContext())
            {
                // The repository stores a single role per user, so this replaces whatever role the
                // user had before.
                await _userRepository.SetUserRole(user, roleName, context);
            }
        }

        public async Task RemoveFromRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (String.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentNullException("roleName");
            }
            using (var context = _userRepository.CreateContext())
            {
                // The role is not cleared. The user's role is set to Roles.Guest, whichever
                // roleName was passed in.
                await _userRepository.SetUserRole(user, Roles.Guest.ToString(), context);
            }
        }

        public Task<IList<string>> GetRolesAsync(User user)
        {
            // The list always holds exactly one entry: the role name the repository reports for
            // the user.
            return Task.FromResult<IList<string>>(new List<string>{ _userRepository.GetUserRole(user)});
        }

        public async Task<bool> IsInRoleAsync(User user, string roleName)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (String.IsNullOrWhiteSpace(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            var roleList = await GetRolesAsync(user);
            // List<string>.Contains compares ordinally and case-sensitively, so "admin" does not
            // match a stored "Admin".
            return roleList != null && roleList.Count > 0 && (roleList.Contains(roleName));
        }

        public Task<DateTimeOffset> GetLockoutEndDateAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.LockoutEndDateUtc);
        }

        public Task SetLockoutEndDateAsync(User user, DateTimeOffset lockoutEnd)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Applies the same SQL Server floor as CreateAsync, so a caller passing
            // DateTimeOffset.MinValue gets the 1753 floor stored instead.
            var mssqlMinDate = new DateTimeOffset(1753, 1, 1, 0, 0, 0, TimeSpan.FromHours(0));
            if (lockoutEnd < mssqlMinDate)
                lockoutEnd = mssqlMinDate;

            user.LockoutEndDateUtc = lockoutEnd;
            return Task.FromResult(0);
        }

        public Task<int> IncrementAccessFailedCountAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Returns the new count. UserManager compares it with
            // MaxFailedAccessAttemptsBeforeLockout, which IdentityUserManager sets to 5, so the
            // fifth consecutive failure triggers lockout.
            user.AccessFailedCount++;
            return Task.FromResult(user.AccessFailedCount);
        }

        public Task ResetAccessFailedCountAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // Called after a successful sign-in, so failures must be consecutive to reach the
            // lockout limit.
            user.AccessFailedCount = 0;
            return Task.FromResult(0);
        }

        public Task<int> GetAccessFailedCountAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.AccessFailedCount);
        }

        public Task<bool> GetLockoutEnabledAsync(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return Task.FromResult(user.LockoutEnabled);
        }

        public Task SetLockoutEnabledAsync(User user, bool enabled)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            user.LockoutEnabled = enabled;
            return Task.FromResult(0);
        }

        public Task SetTwoFactorEnabledAsync(User user, bool enabled)
        {
            // Turning two-factor on is refused with NotSupportedException.
            throw new NotSupportedException();
        }

        public Task<bool> GetTwoFactorEnabledAsync(User user)
        {
            // Always false, so sign-in never takes the two-factor step for any user of this store.
            return Task.FromResult(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The store releases nothing on disposal; the flag only records that disposal
            // happened.
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
