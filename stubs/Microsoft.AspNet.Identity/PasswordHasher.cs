// Stand-in for ASP.NET Identity 2.x: password hashing (PBKDF2, Identity v2 hash format).
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// This stub has no SuccessRehashNeeded member, unlike the Identity 2.x enum, so a check that
    /// compares against Success sees only these two outcomes.
    /// </summary>
    public enum PasswordVerificationResult
    {
        Failed,
        Success
    }

    /// <summary>Hashes and checks passwords.</summary>
    public interface IPasswordHasher
    {
        string HashPassword(string password);

        PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword);
    }

    /// <summary>
    /// PBKDF2 (HMAC-SHA1, 1000 iterations): base64 of 0x00 | 16-byte salt | 32-byte subkey, so
    /// hashes stored by Identity v2 verify.
    /// </summary>
    public class PasswordHasher : IPasswordHasher
    {
        private const int SaltSize = 16;
        private const int SubkeySize = 32;
        private const int Iterations = 1000;

        public virtual string HashPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var output = new byte[1 + SaltSize + SubkeySize];
            using (var kdf = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                Buffer.BlockCopy(kdf.Salt, 0, output, 1, SaltSize);
                Buffer.BlockCopy(kdf.GetBytes(SubkeySize), 0, output, 1 + SaltSize, SubkeySize);
            }

            return Convert.ToBase64String(output);
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            // A null provided password gives Failed in this stub, unlike Identity 2.x, which
            // throws ArgumentNullException for it.
            if (hashedPassword == null || providedPassword == null)
            {
                return PasswordVerificationResult.Failed;
            }

            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashedPassword);
            }
            catch (FormatException)
            {
                return PasswordVerificationResult.Failed;
            }

            if (stored.Length != 1 + SaltSize + SubkeySize || stored[0] != 0)
            {
                return PasswordVerificationResult.Failed;
            }

            var salt = new byte[SaltSize];
            Buffer.BlockCopy(stored, 1, salt, 0, SaltSize);
            byte[] actual;
            using (var kdf = new Rfc2898DeriveBytes(providedPassword, salt, Iterations))
            {
                actual = kdf.GetBytes(SubkeySize);
            }

            var diff = 0;
            for (var i = 0; i < SubkeySize; i++)
            {
                diff |= actual[i] ^ stored[1 + SaltSize + i];
            }

            return diff == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
        }
    }
}
