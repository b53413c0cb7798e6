using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JaltaLio.Cryptography
{
    /// <summary>
    /// Salted PBKDF2 password hashes, stored as "iterations:salt:hash" (salt and hash in Base64).
    /// </summary>
    public static class PasswordHash
    {
        private const int SaltBytes = 24;
        private const int HashBytes = 24;
        private const int Iterations = 10000;

        public static string CreateHash(string password)
        {
            byte[] salt = new byte[SaltBytes];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(salt);
            byte[] hash = pbkdf2(password, salt, Iterations, HashBytes);
            return Iterations + ":" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// False for a null password and for a stored value that is empty or not in the hash form.
        /// </summary>
        public static bool ValidatePassword(string password, string correctHash)
        {
            if (password == null || string.IsNullOrEmpty(correctHash)) return false;
            string[] parts = correctHash.Split(':');
            int iterations;
            if (parts.Length != 3 || !int.TryParse(parts[0], out iterations) || iterations <= 0) return false;
            byte[] salt, hash;
            try
            {
                salt = Convert.FromBase64String(parts[1]);
                hash = Convert.FromBase64String(parts[2]);
            }
            catch (FormatException)
            {
                return false;
            }
            byte[] testHash = pbkdf2(password, salt, iterations, hash.Length);
            // Compares every byte, so the time taken does not tell how much matched.
            uint diff = (uint)hash.Length ^ (uint)testHash.Length;
            for (int i = 0; i < hash.Length && i < testHash.Length; i++) diff |= (uint)(hash[i] ^ testHash[i]);
            return diff == 0;
        }

        private static byte[] pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations)) return pbkdf2.GetBytes(outputBytes);
        }
    }

    /// <summary>
    /// Reversible encryption of stored secrets (mail, fax and interface passwords). The secret
    /// comes from the appSetting "JaltaLio.CryptoKey" or the environment variable
    /// JALTALIO_CRYPTO_KEY; text is Base64 of the IV followed by the cipher text.
    /// </summary>
    public class Crypto
    {
        public enum CryptoTypes
        {
            encTypeTripleDES
        }

        private readonly CryptoTypes cryptoType;

        public Crypto(CryptoTypes cryptoType)
        {
            this.cryptoType = cryptoType;
        }

        public string Encrypt(string text)
        {
            using (var algorithm = TripleDES.Create())
            {
                algorithm.Key = deriveKey(24);
                return encrypt(algorithm, text);
            }
        }

        /// <summary>
        /// An empty or null value stays empty.
        /// </summary>
        public static string EncryptString(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            using (var algorithm = Aes.Create())
            {
                algorithm.Key = deriveKey(32);
                return encrypt(algorithm, text);
            }
        }

        /// <summary>
        /// An empty or null value stays empty; text that is not of EncryptString's form throws.
        /// </summary>
        public static string DecryptString(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            using (var algorithm = Aes.Create())
            {
                algorithm.Key = deriveKey(32);
                byte[] data = Convert.FromBase64String(text);
                byte[] iv = new byte[algorithm.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                algorithm.IV = iv;
                using (var decryptor = algorithm.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static string encrypt(SymmetricAlgorithm algorithm, string text)
        {
            algorithm.GenerateIV();
            using (var encryptor = algorithm.CreateEncryptor())
            using (var stream = new MemoryStream())
            {
                stream.Write(algorithm.IV, 0, algorithm.IV.Length);
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                stream.Write(cipher, 0, cipher.Length);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static byte[] deriveKey(int length)
        {
            string secret = ConfigurationManager.AppSettings["JaltaLio.CryptoKey"];
            if (string.IsNullOrEmpty(secret)) secret = Environment.GetEnvironmentVariable("JALTALIO_CRYPTO_KEY");
            if (string.IsNullOrEmpty(secret)) throw new InvalidOperationException("No encryption key is configured (JaltaLio.CryptoKey / JALTALIO_CRYPTO_KEY)");
            using (var sha = SHA256.Create())
            {
                byte[] key = new byte[length];
                Buffer.BlockCopy(sha.ComputeHash(Encoding.UTF8.GetBytes(secret)), 0, key, 0, length);
                return key;
            }
        }
    }
}
