// Stand-in for ASP.NET Identity 2.x: the user manager (validation, password hashing, lockout, tokens, claims identity).
using System;
using System.Globalization;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>User operations on top of a user store.</summary>
    public class UserManager<TUser, TKey>
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        /// <summary>Claim type carrying the user's security stamp.</summary>
        public const string SecurityStampClaimType = "AspNet.Identity.SecurityStamp";

        private const string ResetPasswordPurpose = "ResetPassword";

        public UserManager(IUserStore<TUser, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
            UserValidator = new UserValidator<TUser, TKey>(this);
            PasswordHasher = new PasswordHasher();
        }

        /// <summary>
        /// This stub's manager is not IDisposable, unlike Identity 2.x's UserManager, whose Dispose
        /// also disposes this store.
        /// </summary>
        protected IUserStore<TUser, TKey> Store { get; }

        public IIdentityValidator<TUser> UserValidator { get; set; }

        public IPasswordHasher PasswordHasher { get; set; }

        public IUserTokenProvider<TUser, TKey> UserTokenProvider { get; set; }

        public bool UserLockoutEnabledByDefault { get; set; }

        public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

        public int MaxFailedAccessAttemptsBeforeLockout { get; set; }

        public virtual Task<TUser> FindByIdAsync(TKey userId)
        {
            return Store.FindByIdAsync(userId);
        }

        public virtual Task<TUser> FindByNameAsync(string userName)
        {
            return Store.FindByNameAsync(userName);
        }

        public virtual Task<TUser> FindByEmailAsync(string email)
        {
            return GetStore<IUserEmailStore<TUser, TKey>>().FindByEmailAsync(email);
        }

        public virtual Task<string> GetEmailAsync(TUser user)
        {
            return GetStore<IUserEmailStore<TUser, TKey>>().GetEmailAsync(user);
        }

        /// <summary>Validates, sets a security stamp and the default lockout flag, then stores the user.</summary>
        public virtual async Task<IdentityResult> CreateAsync(TUser user)
        {
            var result = await ValidateAsync(user);
            if (!result.Succeeded)
            {
                return result;
            }

            if (Store is IUserSecurityStampStore<TUser, TKey> stampStore)
            {
                await stampStore.SetSecurityStampAsync(user, NewSecurityStamp());
            }

            if (UserLockoutEnabledByDefault && Store is IUserLockoutStore<TUser, TKey> lockoutStore)
            {
                await lockoutStore.SetLockoutEnabledAsync(user, true);
            }

            await Store.CreateAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>Validates, then saves the user.</summary>
        public virtual async Task<IdentityResult> UpdateAsync(TUser user)
        {
            var result = await ValidateAsync(user);
            if (!result.Succeeded)
            {
                return result;
            }

            await Store.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual async Task<bool> CheckPasswordAsync(TUser user, string password)
        {
            if (user == null)
            {
                return false;
            }

            var hash = await GetStore<IUserPasswordStore<TUser, TKey>>().GetPasswordHashAsync(user);
            return PasswordHasher.VerifyHashedPassword(hash, password) == PasswordVerificationResult.Success;
        }

        public virtual async Task<string> GetSecurityStampAsync(TKey userId)
        {
            var user = await FindRequiredAsync(userId);
            return await GetStore<IUserSecurityStampStore<TUser, TKey>>().GetSecurityStampAsync(user);
        }

        /// <summary>True when lockout is enabled for the user and the lockout end is not yet past.</summary>
        public virtual async Task<bool> IsLockedOutAsync(TKey userId)
        {
            var user = await FindRequiredAsync(userId);
            var store = GetStore<IUserLockoutStore<TUser, TKey>>();
            if (!await store.GetLockoutEnabledAsync(user))
            {
                return false;
            }

            return await store.GetLockoutEndDateAsync(user) >= DateTimeOffset.UtcNow;
        }

        /// <summary>Counts a failed attempt; at the maximum the user is locked out and the count restarts.</summary>
        public virtual async Task<IdentityResult> AccessFailedAsync(TKey userId)
        {
            var user = await FindRequiredAsync(userId);
            var store = GetStore<IUserLockoutStore<TUser, TKey>>();
            var count = await store.IncrementAccessFailedCountAsync(user);
            if (MaxFailedAccessAttemptsBeforeLockout > 0 && count >= MaxFailedAccessAttemptsBeforeLockout)
            {
                await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan));
                await store.ResetAccessFailedCountAsync(user);
            }

            return await UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> ResetAccessFailedCountAsync(TKey userId)
        {
            var user = await FindRequiredAsync(userId);
            var store = GetStore<IUserLockoutStore<TUser, TKey>>();
            if (await store.GetAccessFailedCountAsync(user) == 0)
            {
                return IdentityResult.Success;
            }

            await store.ResetAccessFailedCountAsync(user);
            return await UpdateAsync(user);
        }

        public virtual Task<string> GeneratePasswordResetTokenAsync(TKey userId)
        {
            return GenerateUserTokenAsync(ResetPasswordPurpose, userId);
        }

        public virtual async Task<string> GenerateUserTokenAsync(string purpose, TKey userId)
        {
            var user = await FindRequiredAsync(userId);
            return await GetTokenProvider().GenerateAsync(purpose, this, user);
        }

        /// <summary>False for an unknown user or an invalid, expired or outdated token.</summary>
        public virtual async Task<bool> VerifyUserTokenAsync(TKey userId, string purpose, string token)
        {
            var provider = GetTokenProvider();
            var user = await FindByIdAsync(userId);
            return user != null && await provider.ValidateAsync(purpose, token, this, user);
        }

        /// <summary>Checks the reset token, then sets the new hash and a new security stamp and saves.</summary>
        public virtual async Task<IdentityResult> ResetPasswordAsync(TKey userId, string token, string newPassword)
        {
            var user = await FindRequiredAsync(userId);
            if (!await GetTokenProvider().ValidateAsync(ResetPasswordPurpose, token, this, user))
            {
                return IdentityResult.Failed("Invalid token.");
            }

            // This stub hashes the new password with no password validation, unlike Identity 2.x,
            // which runs its PasswordValidator first and returns that failure without saving.
            await GetStore<IUserPasswordStore<TUser, TKey>>().SetPasswordHashAsync(user, PasswordHasher.HashPassword(newPassword));
            await GetStore<IUserSecurityStampStore<TUser, TKey>>().SetSecurityStampAsync(user, NewSecurityStamp());
            return await UpdateAsync(user);
        }

        /// <summary>Identity with the user id, name, roles and security stamp as claims.</summary>
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // This stub adds no identity-provider claim and no stored user claims, unlike Identity
            // 2.x, whose ClaimsIdentityFactory adds both to the identity it builds.
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(user.Id, CultureInfo.InvariantCulture)));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.UserName ?? string.Empty));
            if (Store is IUserRoleStore<TUser, TKey> roleStore)
            {
                foreach (var role in await roleStore.GetRolesAsync(user))
                {
                    identity.AddClaim(new Claim(ClaimTypes.Role, role));
                }
            }

            if (Store is IUserSecurityStampStore<TUser, TKey> stampStore)
            {
                identity.AddClaim(new Claim(SecurityStampClaimType, await stampStore.GetSecurityStampAsync(user) ?? string.Empty));
            }

            return identity;
        }

        private Task<IdentityResult> ValidateAsync(TUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return UserValidator == null ? Task.FromResult(IdentityResult.Success) : UserValidator.ValidateAsync(user);
        }

        private async Task<TUser> FindRequiredAsync(TKey userId)
        {
            var user = await FindByIdAsync(userId);
            if (user == null)
            {
                throw new InvalidOperationException($"UserId not found: {userId}.");
            }

            return user;
        }

        private TStore GetStore<TStore>() where TStore : class
        {
            return Store as TStore ?? throw new NotSupportedException($"Store does not implement {typeof(TStore).Name}.");
        }

        private IUserTokenProvider<TUser, TKey> GetTokenProvider()
        {
            return UserTokenProvider ?? throw new NotSupportedException("No UserTokenProvider is registered.");
        }

        private static string NewSecurityStamp()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
