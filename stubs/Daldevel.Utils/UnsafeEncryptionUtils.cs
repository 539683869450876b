// Stand-in for UnsafeEncryptionUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
// GibberishAesEncrypt writes what the Gibberish-AES script reads in the dashboard's page: OpenSSL's "Salted__" format,
// AES-256-CBC with the key and IV derived from the passphrase and an 8-byte salt by MD5 (EVP_BytesToKey), in base64.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Utils
{
    public static class UnsafeEncryptionUtils
    {
        #region Methods
        public static string CreateSHAHash(string value)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty))).Replace("-", string.Empty);
            }
        }

        public static string GibberishAesEncrypt(string plainText, string passPhrase)
        {
            var salt = new byte[8];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            var password = Encoding.UTF8.GetBytes(passPhrase ?? string.Empty);
            var keyAndIv = new byte[48];
            var block = new byte[0];
            using (var md5 = MD5.Create())
            {
                for (var offset = 0; offset < keyAndIv.Length; offset += block.Length)
                {
                    block = md5.ComputeHash(block.Concat(password).Concat(salt).ToArray());
                    Array.Copy(block, 0, keyAndIv, offset, Math.Min(block.Length, keyAndIv.Length - offset));
                }
            }

            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = keyAndIv.Take(32).ToArray();
                aes.IV = keyAndIv.Skip(32).ToArray();

                var data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    return Convert.ToBase64String(Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipher).ToArray());
                }
            }
        }
        #endregion
    }
}
