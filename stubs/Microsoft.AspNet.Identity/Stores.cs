// Stand-in for ASP.NET Identity 2.x: the store interfaces the application's UserStore and RoleStore implement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>Basic user persistence.</summary>
    public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey>
    {
        Task CreateAsync(TUser user);

        Task UpdateAsync(TUser user);

        Task DeleteAsync(TUser user);

        Task<TUser> FindByIdAsync(TKey userId);

        Task<TUser> FindByNameAsync(string userName);
    }

    /// <summary>Password hash storage.</summary>
    public interface IUserPasswordStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetPasswordHashAsync(TUser user, string passwordHash);

        Task<string> GetPasswordHashAsync(TUser user);

        Task<bool> HasPasswordAsync(TUser user);
    }

    /// <summary>Email storage and lookup.</summary>
    public interface IUserEmailStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetEmailAsync(TUser user, string email);

        Task<string> GetEmailAsync(TUser user);

        Task<bool> GetEmailConfirmedAsync(TUser user);

        Task SetEmailConfirmedAsync(TUser user, bool confirmed);

        Task<TUser> FindByEmailAsync(string email);
    }

    /// <summary>Security stamp storage; a new stamp invalidates issued tokens.</summary>
    public interface IUserSecurityStampStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetSecurityStampAsync(TUser user, string stamp);

        Task<string> GetSecurityStampAsync(TUser user);
    }

    /// <summary>User-to-role mapping.</summary>
    public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task AddToRoleAsync(TUser user, string roleName);

        Task RemoveFromRoleAsync(TUser user, string roleName);

        Task<IList<string>> GetRolesAsync(TUser user);

        Task<bool> IsInRoleAsync(TUser user, string roleName);
    }

    /// <summary>Failed-access counting and lockout dates.</summary>
    public interface IUserLockoutStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task<DateTimeOffset> GetLockoutEndDateAsync(TUser user);

        Task SetLockoutEndDateAsync(TUser user, DateTimeOffset lockoutEnd);

        Task<int> IncrementAccessFailedCountAsync(TUser user);

        Task ResetAccessFailedCountAsync(TUser user);

        Task<int> GetAccessFailedCountAsync(TUser user);

        Task<bool> GetLockoutEnabledAsync(TUser user);

        Task SetLockoutEnabledAsync(TUser user, bool enabled);
    }

    /// <summary>Exposes all users as a query.</summary>
    public interface IQueryableUserStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        IQueryable<TUser> Users { get; }
    }

    /// <summary>Two-factor flag storage.</summary>
    public interface IUserTwoFactorStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
    {
        Task SetTwoFactorEnabledAsync(TUser user, bool enabled);

        Task<bool> GetTwoFactorEnabledAsync(TUser user);
    }

    /// <summary>Basic role persistence.</summary>
    public interface IRoleStore<TRole, in TKey> : IDisposable where TRole : IRole<TKey>
    {
        Task CreateAsync(TRole role);

        Task UpdateAsync(TRole role);

        Task DeleteAsync(TRole role);

        Task<TRole> FindByIdAsync(TKey roleId);

        Task<TRole> FindByNameAsync(string roleName);
    }

    /// <summary>Exposes all roles as a query.</summary>
    public interface IQueryableRoleStore<TRole, in TKey> : IRoleStore<TRole, TKey> where TRole : IRole<TKey>
    {
        IQueryable<TRole> Roles { get; }
    }
}
