// Stand-in for the maker's Daldevel.Cryptography library: AES-256-CBC symmetric encryption with a header, RSA-OAEP hybrid asymmetric encryption, key generation.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Cryptography
{
    public static class Managed
    {
        public static byte[] GenerateKey(int length)
        {
            var key = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }

            return key;
        }

        public static KeyPair GenerateKeyPair()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                return new KeyPair
                {
                    PublicKey = rsa.ExportCspBlob(false),
                    PrivateKey = rsa.ExportCspBlob(true)
                };
            }
        }

        public static byte[] EncryptAsymmetric(byte[] data, byte[] publicKey)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportCspBlob(publicKey);
                var key = GenerateKey(32);
                var encryptedKey = rsa.Encrypt(key, true);
                var ciphertext = EncryptWithKey(data, key);
                var result = new byte[2 + encryptedKey.Length + ciphertext.Length];
                result[0] = (byte)(encryptedKey.Length >> 8);
                result[1] = (byte)encryptedKey.Length;
                Buffer.BlockCopy(encryptedKey, 0, result, 2, encryptedKey.Length);
                Buffer.BlockCopy(ciphertext, 0, result, 2 + encryptedKey.Length, ciphertext.Length);
                return result;
            }
        }

        public static byte[] DecryptAsymmetric(byte[] data, byte[] privateKey)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(privateKey);
                    var keyLength = (data[0] << 8) | data[1];
                    var encryptedKey = new byte[keyLength];
                    Buffer.BlockCopy(data, 2, encryptedKey, 0, keyLength);
                    var ciphertext = new byte[data.Length - 2 - keyLength];
                    Buffer.BlockCopy(data, 2 + keyLength, ciphertext, 0, ciphertext.Length);
                    return DecryptWithKey(ciphertext, rsa.Decrypt(encryptedKey, true));
                }
            }
            catch (Exception e) when (!(e is DaldevelCryptoException))
            {
                throw new DaldevelCryptoException("Asymmetric decryption failed.", e);
            }
        }

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            return EncryptWithKey(data, key);
        }

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            return DecryptWithKey(data, key);
        }

        public static byte[] EncryptWithKey(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(key);
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var ciphertext = encryptor.TransformFinalBlock(data, 0, data.Length);
                    var result = new byte[Utils.Header.Length + 1 + aes.IV.Length + ciphertext.Length];
                    Buffer.BlockCopy(Utils.Header, 0, result, 0, Utils.Header.Length);
                    result[Utils.Header.Length] = (byte)DataType.Ciphertext;
                    Buffer.BlockCopy(aes.IV, 0, result, Utils.Header.Length + 1, aes.IV.Length);
                    Buffer.BlockCopy(ciphertext, 0, result, Utils.Header.Length + 1 + aes.IV.Length, ciphertext.Length);
                    return result;
                }
            }
        }

        public static byte[] EncryptWithKey(string data, byte[] key)
        {
            return EncryptWithKey(Encoding.UTF8.GetBytes(data ?? string.Empty), key);
        }

        public static string EncryptWithKeyAsBase64String(string data, byte[] key)
        {
            return Convert.ToBase64String(EncryptWithKey(data, key));
        }

        public static string EncryptWithKeyAsBase64String(byte[] data, byte[] key)
        {
            return Convert.ToBase64String(EncryptWithKey(data, key));
        }

        public static byte[] DecryptWithKey(byte[] data, byte[] key)
        {
            if (data == null || key == null || !Utils.ValidateHeader(data, DataType.Ciphertext))
            {
                throw new DaldevelCryptoException("The data is not a ciphertext.");
            }

            try
            {
                using (var aes = Aes.Create())
                {
                    var offset = Utils.Header.Length + 1;
                    var iv = new byte[16];
                    Buffer.BlockCopy(data, offset, iv, 0, iv.Length);
                    aes.Key = DeriveKey(key);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, offset + iv.Length, data.Length - offset - iv.Length);
                    }
                }
            }
            catch (CryptographicException e)
            {
                throw new DaldevelCryptoException("Decryption failed.", e);
            }
        }

        public static byte[] DecryptWithKey(string base64Data, byte[] key)
        {
            return DecryptWithKey(Convert.FromBase64String(base64Data), key);
        }

        public static string DecryptWithKeyAsUtf8String(string base64Data, byte[] key)
        {
            return Encoding.UTF8.GetString(DecryptWithKey(base64Data, key));
        }

        public static string DecryptWithKeyAsUtf8String(byte[] data, byte[] key)
        {
            return Encoding.UTF8.GetString(DecryptWithKey(data, key));
        }

        public static string HashPassword(byte[] password, uint iterations)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, Utils.Header, (int)iterations))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        private static byte[] DeriveKey(byte[] key)
        {
            if (key.Length == 32)
            {
                return key;
            }

            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(key);
            }
        }
    }
}
