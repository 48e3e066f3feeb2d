// Stand-in for ASP.NET Identity 2.x OWIN integration: user tokens sealed by an OWIN data protector.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin.Security.DataProtection;

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// A token is the base64 of the protected (creation time, user id, purpose, security stamp); it
    /// is valid within TokenLifespan for the same user and purpose while the stamp is unchanged.
    /// </summary>
    public class DataProtectorTokenProvider<TUser, TKey> : IUserTokenProvider<TUser, TKey>
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        public DataProtectorTokenProvider(IDataProtector protector)
        {
            Protector = protector ?? throw new ArgumentNullException(nameof(protector));
            TokenLifespan = TimeSpan.FromDays(1);
        }

        public IDataProtector Protector { get; }

        public TimeSpan TokenLifespan { get; set; }

        public async Task<string> GenerateAsync(string purpose, UserManager<TUser, TKey> manager, TUser user)
        {
            var stamp = await manager.GetSecurityStampAsync(user.Id);
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    writer.Write(DateTimeOffset.UtcNow.UtcTicks);
                    writer.Write(UserIdText(user));
                    writer.Write(purpose ?? string.Empty);
                    writer.Write(stamp ?? string.Empty);
                }

                return Convert.ToBase64String(Protector.Protect(stream.ToArray()));
            }
        }

        public async Task<bool> ValidateAsync(string purpose, string token, UserManager<TUser, TKey> manager, TUser user)
        {
            long ticks;
            string userId, tokenPurpose, tokenStamp;
            try
            {
                var data = Protector.Unprotect(Convert.FromBase64String(token));
                using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                {
                    ticks = reader.ReadInt64();
                    userId = reader.ReadString();
                    tokenPurpose = reader.ReadString();
                    tokenStamp = reader.ReadString();
                }
            }
            catch (Exception)
            {
                // A malformed, tampered or foreign token is simply invalid.
                return false;
            }

            if (new DateTimeOffset(ticks, TimeSpan.Zero) + TokenLifespan < DateTimeOffset.UtcNow
                || userId != UserIdText(user)
                || tokenPurpose != (purpose ?? string.Empty))
            {
                return false;
            }

            var stamp = await manager.GetSecurityStampAsync(user.Id);
            return tokenStamp == (stamp ?? string.Empty);
        }

        private static string UserIdText(TUser user)
        {
            return Convert.ToString(user.Id, CultureInfo.InvariantCulture);
        }
    }
}
