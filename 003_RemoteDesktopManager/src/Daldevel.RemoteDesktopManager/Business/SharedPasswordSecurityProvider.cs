using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The security provider that encrypts a data source's entries with a passphrase shared by its users:
    /// AES-256-CBC, the key derived from the passphrase and a 16-byte salt kept before the data (PBKDF2).
    /// </summary>
    public class SharedPasswordSecurityProvider : ISecurityProvider
    {
        #region Constants
        public const string ProviderName = "SharedPassword";
        #endregion

        #region Constructors
        public SharedPasswordSecurityProvider(string passphrase)
        {
            this.Passphrase = passphrase;
        }
        #endregion

        #region Properties
        public string Name => ProviderName;

        public string Passphrase { get; }
        #endregion

        #region Methods
        /// <summary>
        /// The passphrase made from a secret of the user (the private vault's): its SHA-256, in base64.
        /// </summary>
        public static string PreparePassphrase(string value)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }

        public string Decrypt(BaseConnectionDataSource dataSource, Guid connectionID, string data)
        {
            var bytes = Convert.FromBase64String(data);
            using (var aes = Aes.Create())
            using (var derive = new Rfc2898DeriveBytes(this.Passphrase ?? string.Empty, bytes.Take(16).ToArray(), 10000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 16, bytes.Length - 16));
                }
            }
        }
        #endregion
    }
}
