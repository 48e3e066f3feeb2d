// Stand-in for ASP.NET Identity 2.x: reading the user id from an identity, and the token provider contract.
using System;
using System.Globalization;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>Extensions on IIdentity.</summary>
    public static class IdentityExtensions
    {
        /// <summary>The NameIdentifier claim converted to T; default(T) when absent.</summary>
        public static T GetUserId<T>(this IIdentity identity) where T : IConvertible
        {
            if (identity == null)
            {
                throw new ArgumentNullException(nameof(identity));
            }

            var claim = (identity as ClaimsIdentity)?.FindFirst(ClaimTypes.NameIdentifier);
            return claim == null
                ? default(T)
                : (T)Convert.ChangeType(claim.Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Generates and validates purpose-bound user tokens.</summary>
    public interface IUserTokenProvider<TUser, TKey>
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        Task<string> GenerateAsync(string purpose, UserManager<TUser, TKey> manager, TUser user);

        Task<bool> ValidateAsync(string purpose, string token, UserManager<TUser, TKey> manager, TUser user);
    }
}
