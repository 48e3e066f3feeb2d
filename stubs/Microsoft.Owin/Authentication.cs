// Stand-in for Katana's Microsoft.Owin.Security: sign-in and sign-out on the current request's principal.
using System.Security.Claims;

namespace Microsoft.Owin.Security
{
    /// <summary>Options of a sign-in.</summary>
    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
    }

    /// <summary>Signs identities in and out of the current request.</summary>
    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; }

        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);

        void SignIn(params ClaimsIdentity[] identities);

        void SignOut(params string[] authenticationTypes);
    }

    /// <summary>Holds the signed-in principal in memory; no cookies are issued.</summary>
    public class AuthenticationManager : IAuthenticationManager
    {
        public AuthenticationManager()
        {
            User = Anonymous();
        }

        public ClaimsPrincipal User { get; private set; }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            User = new ClaimsPrincipal(identities);
        }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            SignIn(null, identities);
        }

        /// <summary>Any sign-out returns the request to an unauthenticated principal.</summary>
        public void SignOut(params string[] authenticationTypes)
        {
            User = Anonymous();
        }

        private static ClaimsPrincipal Anonymous()
        {
            return new ClaimsPrincipal(new ClaimsIdentity());
        }
    }
}
