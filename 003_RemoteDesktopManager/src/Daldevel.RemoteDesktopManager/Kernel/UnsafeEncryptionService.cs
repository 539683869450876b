using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Hashes passwords and keeps objects in files encrypted with a key that the program knows (AES-256-CBC, key
    /// derived from the key text by PBKDF2, a random IV before the data): it hides the content, it does not protect it.
    /// </summary>
    public static class UnsafeEncryptionService
    {
        #region Constants
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("RemoteDesktopManager.UnsafeEncryption");
        #endregion

        #region Methods
        public static string CreateHash(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }

        public static T LoadObjectFromEncryptedFile<T>(string fileName, bool throwOnError, string key)
        {
            try
            {
                var data = File.ReadAllBytes(fileName);
                using (var aes = CreateAes(key ?? Path.GetFileName(fileName)))
                {
                    aes.IV = data.Take(16).ToArray();
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        var plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                        return SerializationManager.LoadObjectFromString<T>(Encoding.UTF8.GetString(plain));
                    }
                }
            }
            catch (Exception ex) when (!throwOnError)
            {
                LogService.LogDebug(ex);
                return default(T);
            }
        }

        public static void SaveObjectToEncryptedFile(string fileName, object value, string key)
        {
            var plain = Encoding.UTF8.GetBytes(SerializationManager.SaveObjectToString(value) ?? string.Empty);
            using (var aes = CreateAes(key ?? Path.GetFileName(fileName)))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    File.WriteAllBytes(fileName, aes.IV.Concat(cipher).ToArray());
                }
            }
        }

        /// <summary>
        /// Bytes encrypted with <see cref="EncryptWithSalt"/> by the same key and salt, in clear.
        /// </summary>
        public static byte[] DecryptWithSalt(byte[] data, string key, string salt)
        {
            using (var aes = CreateAes(key + salt))
            {
                aes.IV = data.Take(16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                }
            }
        }

        /// <summary>
        /// Bytes encrypted with the key and a salt of the caller's (e.g. the attachment's ID), a random IV before them.
        /// </summary>
        public static byte[] EncryptWithSalt(byte[] data, string key, string salt)
        {
            using (var aes = CreateAes(key + salt))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    return aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray();
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var derive = new Rfc2898DeriveBytes(key ?? string.Empty, Salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
            }

            return aes;
        }
        #endregion

        /// <summary>
        /// Makes the encryption info of the application password (mode byte, iteration count as Int32, random salt), keeps it in the options and returns it.
        /// </summary>
        public static string GenerateEncryptionInfo(string password, int iterations)
        {
            var salt = new byte[16];
            using (var random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            using (var stream = new System.IO.MemoryStream())
            {
                stream.WriteByte(string.IsNullOrEmpty(password) ? (byte)0 : (byte)1);
                var iterationBytes = System.BitConverter.GetBytes(iterations);
                stream.Write(iterationBytes, 0, iterationBytes.Length);
                stream.Write(salt, 0, salt.Length);
                var info = System.Convert.ToBase64String(stream.ToArray());
                OptionService.Options.EncryptionInfo = info;
                return info;
            }
        }
    }
}
