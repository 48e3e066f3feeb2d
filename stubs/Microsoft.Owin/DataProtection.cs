// Stand-in for Katana's Microsoft.Owin.Security.DataProtection: purpose-bound encryption of token payloads.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Owin.Security.DataProtection
{
    /// <summary>Creates protectors bound to purposes.</summary>
    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    /// <summary>Encrypts and authenticates data.</summary>
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    /// <summary>
    /// Protects with AES-CBC plus HMAC-SHA256, keyed from the app name, the purposes and a random
    /// 32-byte machine-local secret kept in the user's local application data folder.
    /// </summary>
    public class DpapiDataProtectionProvider : IDataProtectionProvider
    {
        private readonly string _appName;

        public DpapiDataProtectionProvider(string appName)
        {
            _appName = appName ?? throw new ArgumentNullException(nameof(appName));
        }

        /// <summary>
        /// Katana's provider passes the app name and purposes to Windows DPAPI; here they only
        /// derive a key from the secret file by HMAC, so data protected by Katana fails to
        /// unprotect here, and the reverse.
        /// </summary>
        public IDataProtector Create(params string[] purposes)
        {
            var label = Encoding.UTF8.GetBytes(_appName + "\0" + string.Join("\0", purposes ?? new string[0]));
            using (var hmac = new HMACSHA256(LoadSecret()))
            {
                return new AesHmacDataProtector(hmac.ComputeHash(label));
            }
        }

        /// <summary>Reads the machine secret, creating it on first use.</summary>
        private static byte[] LoadSecret()
        {
            // Katana's provider keeps no key file of its own; here the secret sits in the local
            // application data folder of the account running the host, so each account and machine
            // derives different keys.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Microsoft.Owin.DataProtection");
            var path = Path.Combine(folder, "secret.key");
            Directory.CreateDirectory(folder);
            try
            {
                var secret = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(secret);
                }

                using (var file = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
                {
                    file.Write(secret, 0, secret.Length);
                }

                return secret;
            }
            catch (IOException) when (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
        }
    }

    /// <summary>Output: 16-byte IV | AES-CBC ciphertext | 32-byte HMAC-SHA256 over IV and ciphertext.</summary>
    internal class AesHmacDataProtector : IDataProtector
    {
        private const int IvSize = 16;
        private const int MacSize = 32;
        private readonly byte[] _encryptionKey;
        private readonly byte[] _macKey;

        public AesHmacDataProtector(byte[] key)
        {
            using (var hmac = new HMACSHA256(key))
            {
                _encryptionKey = hmac.ComputeHash(Encoding.ASCII.GetBytes("encryption"));
                _macKey = hmac.ComputeHash(Encoding.ASCII.GetBytes("authentication"));
            }
        }

        public byte[] Protect(byte[] userData)
        {
            if (userData == null)
            {
                throw new ArgumentNullException(nameof(userData));
            }

            using (var aes = Aes.Create())
            {
                aes.Key = _encryptionKey;
                aes.GenerateIV();
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(userData, 0, userData.Length);
                }

                var output = new byte[IvSize + cipher.Length + MacSize];
                Buffer.BlockCopy(aes.IV, 0, output, 0, IvSize);
                Buffer.BlockCopy(cipher, 0, output, IvSize, cipher.Length);
                Buffer.BlockCopy(ComputeMac(output, IvSize + cipher.Length), 0, output, IvSize + cipher.Length, MacSize);
                return output;
            }
        }

        /// <summary>Throws CryptographicException when the data was not protected by this key or was altered.</summary>
        public byte[] Unprotect(byte[] protectedData)
        {
            if (protectedData == null)
            {
                throw new ArgumentNullException(nameof(protectedData));
            }

            var cipherLength = protectedData.Length - IvSize - MacSize;
            if (cipherLength <= 0 || cipherLength % IvSize != 0)
            {
                throw new CryptographicException("The protected data is malformed.");
            }

            var mac = ComputeMac(protectedData, IvSize + cipherLength);
            var diff = 0;
            for (var i = 0; i < MacSize; i++)
            {
                diff |= mac[i] ^ protectedData[IvSize + cipherLength + i];
            }

            if (diff != 0)
            {
                throw new CryptographicException("The protected data failed authentication.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = _encryptionKey;
                var iv = new byte[IvSize];
                Buffer.BlockCopy(protectedData, 0, iv, 0, IvSize);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(protectedData, IvSize, cipherLength);
                }
            }
        }

        private byte[] ComputeMac(byte[] data, int count)
        {
            using (var hmac = new HMACSHA256(_macKey))
            {
                return hmac.ComputeHash(data, 0, count);
            }
        }
    }
}
