/*
 * Sign-in operations built on ASP.NET Identity types. A login and password sign-in returns a
 * SignInStatus, with lockout and persistence off by default. A known User can be signed in
 * directly without a password. The service also offers sign-out and a role check, and it is
 * IDisposable, so its owner must dispose it.
 */
using System;
using System.Threading.Tasks;
using System.Security.Claims;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Security
{
    public interface IIdentityService : IDisposable
    {
        Task<SignInStatus> SignInAsync(string login, string password, bool isPersistent = false,
            bool shouldLockout = false);

        Task SignInAsync(User user, bool isPersistent = false, bool rememberBrowser = false);
        void SignOut();
        bool IsInRole(string role);
    }
}
