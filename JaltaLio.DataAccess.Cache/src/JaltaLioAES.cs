/*
 * Encrypts and decrypts strings, byte arrays and files with Rijndael (AES) under one process-wide
 * key, or passes them through unchanged when the shared _encryptionEnabled flag is off. The string
 * and file methods wrap Encrypt and Decrypt, and both of those fetch the lazily created key from
 * GetKey. Data therefore stays readable only while the same key is held, and after ResetKey all
 * earlier output can no longer be decrypted. Encrypt puts the random IV in front of the ciphertext
 * and Decrypt reads it back from there.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JaltaLio.DataAccess.Cache
{
    public static class JaltaLioAES
    {
        /// <summary>
        /// Cached 32-byte key shared by every call; null until GetKey first runs or after ResetKey.
        /// </summary>
        static byte[] _key = null;

        /// <summary>
        /// Read on every call; when false, each method returns or copies its input unchanged and
        /// ReleaseFile deletes nothing.
        /// </summary>
        public static bool _encryptionEnabled = false;

        /// <summary>
        /// After this, the next GetKey builds a different key, so anything encrypted before cannot
        /// be decrypted again.
        /// </summary>
        public static void ResetKey()
        {
            _key = null;
        }

        public static byte[] GetKey()
        {
            if (_key == null)
            {
                // The password is a fresh random GUID string with no salt, so each new key differs
                // from the previous one and is kept only in this process's memory.
                PasswordDeriveBytes keyDerivationFunction = new PasswordDeriveBytes(Guid.NewGuid().ToString(), null);

                // 32 bytes give a 256-bit Rijndael key.
                _key = keyDerivationFunction.GetBytes(32);
            }

            return _key;
        }

        public static string EncryptString(string strToEncrypt)
        {
            if (_encryptionEnabled)
            {
                // The result is Base64 of IV plus ciphertext, so DecryptString needs this exact
                // text back.
                return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(strToEncrypt)));
            }

            return strToEncrypt;
        }

        public static void EncryptFile(string strToEncrytFilename, string strEncryptedFilename)
        {
            if (_encryptionEnabled)
            {
                // Reads the whole file into memory; WriteAllBytes overwrites the destination,
                // whereas File.Copy in the disabled branch throws if the destination already
                // exists.
                byte[] buffer = Encrypt(System.IO.File.ReadAllBytes(strToEncrytFilename));

                File.WriteAllBytes(strEncryptedFilename, buffer);

                buffer = null;
            }
            else
            {
                System.IO.File.Copy(strToEncrytFilename, strEncryptedFilename);
            }
        }

        public static byte[] Encrypt(byte[] byteToEncrypt)
        {
            if (_encryptionEnabled)
            {
                // Null passes through as null instead of throwing.
                if (byteToEncrypt == null)
                {
                    return null;
                }

                byte[] buffer = null;
                byte[] encriptedData = null;

                using (Rijndael aes = Rijndael.Create())
                {
                    try
                    {
                        // PKCS7 padding is removed on decrypt, so any plaintext comes back as written.
                        aes.Padding = PaddingMode.PKCS7;
                        aes.Key = GetKey();
                        // A new IV on each call means the same plaintext encrypts to different
                        // bytes each time.
                        aes.GenerateIV();

                        buffer = aes.CreateEncryptor().TransformFinalBlock(byteToEncrypt, 0, byteToEncrypt.Length);

                        // Layout is the IV (16 bytes for Rijndael's default 128-bit block)
                        // followed by the ciphertext; for example, a 20-byte input pads to 32
                        // bytes, giving 48 bytes in all.
                        encriptedData = new byte[aes.IV.Length + buffer.Length];
                        aes.IV.CopyTo(encriptedData, 0);
                        buffer.CopyTo(encriptedData, aes.IV.Length);

                        buffer = null;
                    }
                    finally
                    {
                        // Clear releases the algorithm's key material even when the transform
                        // throws.
                        aes.Clear();
                    }
                }

                return encriptedData;
            }

            return byteToEncrypt;
        }

        public static void ReleaseFile(string strFile)
        {
            // Removes files only when encryption is on; a file that does not exist is ignored.
            if (_encryptionEnabled && File.Exists(strFile))
            {
                File.Delete(strFile);
            }
        }

        public static string DecryptString(string strToDecrypt)
        {
            if (_encryptionEnabled)
            {
                // Expects Base64 text as produced by EncryptString while the same key is held.
                return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(strToDecrypt)));
            }

            return strToDecrypt;
        }

        public static void DecryptFile(string strToDecryptFilename, string strDecryptedFilename)
        {
            if (_encryptionEnabled)
            {
                byte[] buffer = Decrypt(System.IO.File.ReadAllBytes(strToDecryptFilename));

                File.WriteAllBytes(strDecryptedFilename, buffer);

                buffer = null;
            }
            else
            {
                System.IO.File.Copy(strToDecryptFilename, strDecryptedFilename);
            }
        }

        public static byte[] Decrypt(byte[] byteToDecrypt)
        {
            if (_encryptionEnabled)
            {
                if (byteToDecrypt == null)
                {
                    return null;
                }


                byte[] buffer = null;

                using (Rijndael aes = Rijndael.Create())
                {
                    byte[] iv = new byte[aes.IV.Length];

                    // Input must be at least one IV long; shorter input gives a negative array
                    // length here, which throws.
                    byte[] encriptedData = new byte[byteToDecrypt.Length - aes.IV.Length];

                    try
                    {
                        aes.Padding = PaddingMode.PKCS7;
                        aes.Key = GetKey();

                        // The first IV-length bytes are the IV that Encrypt prepended; the rest is
                        // the ciphertext.
                        Array.Copy(byteToDecrypt, iv, iv.Length);
                        Array.Copy(byteToDecrypt, iv.Length, encriptedData, 0, encriptedData.Length);
                        aes.IV = iv;

                        buffer = aes.CreateDecryptor().TransformFinalBlock(encriptedData, 0, encriptedData.Length);
                    }
                    finally
                    {
                        aes.Clear();
                    }

                    iv = null;
                    encriptedData = null;
                }

                return buffer;
            }

            return byteToDecrypt;
        }
    }
}
