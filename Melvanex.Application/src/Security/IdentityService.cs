/*
 * Forwards sign-in, sign-out and role checks to the ASP.NET Identity sign-in manager and the OWIN
 * authentication manager, both fetched once from the OWIN context in the constructor. The password
 * overload returns PasswordSignInAsync's SignInStatus. The User overload signs in an already
 * loaded user without a password check.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Melvanex.Application.Identity.Managers;
using Melvanex.Domain.Aggregates.UserAgg;

namespace Melvanex.Application.Security {
    public class IdentityService : IIdentityService {
        private readonly IdentitySignInManager _signInManager;
        private readonly IAuthenticationManager _authenticationManager;

        public IdentityService(IOwinContext owinContext) {
            _signInManager = owinContext.Get<IdentitySignInManager>();
            _authenticationManager = owinContext.Authentication;
        }

        public async Task<SignInStatus> SignInAsync(string login, string password, bool isPersistent = false, bool shouldLockout = false) {
            return await _signInManager.PasswordSignInAsync(login, password, isPersistent, shouldLockout);
        }

        public async Task SignInAsync(User user, bool isPersistent = false, bool rememberBrowser = false) {
            await _signInManager.SignInAsync(user, isPersistent, rememberBrowser);
        }

        public void SignOut() {
            _authenticationManager.SignOut();
        }

        /// <summary>
        /// Checks the principal held by the OWIN authentication manager, which is the current
        /// request's user.
        /// </summary>
        public bool IsInRole(string role) {
            return _authenticationManager.User.IsInRole(role);
        }

        /// <summary>
        /// Releases nothing; the managers are left with the OWIN context.
        /// </summary>
        public void Dispose() {
        }
    }
}
