// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: reads an SSH private key (OpenSSH, PEM or PuTTY text),
// decrypting it with its passphrase, through SSH.NET.
using System;
using System.IO;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Daldevel.Protocols
{
    public class KeyConverter
    {
        #region Methods
        /// <summary>
        /// Loads the private key (its text) with the passphrase: Success when the key reads, InvalidPassphrase when the passphrase doesn't open it.
        /// </summary>
        public CompletionCode Set(string privateKey, SecretString passphrase)
        {
            if (string.IsNullOrEmpty(privateKey))
            {
                return CompletionCode.InvalidKey;
            }

            string secret = passphrase?.Reveal();

            try
            {
                Load(privateKey, string.IsNullOrEmpty(secret) ? null : secret);
                return CompletionCode.Success;
            }
            catch (SshPassPhraseNullOrEmptyException)
            {
                return CompletionCode.InvalidPassphrase;
            }
            catch (Exception)
            {
                return IsEncrypted(privateKey) ? CompletionCode.InvalidPassphrase : CompletionCode.InvalidKey;
            }
        }

        private static bool IsEncrypted(string privateKey)
        {
            try
            {
                Load(privateKey, null);
                return false;
            }
            catch (SshPassPhraseNullOrEmptyException)
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Load(string privateKey, string passphrase)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(privateKey)))
            using (var keyFile = new PrivateKeyFile(stream, passphrase))
            {
            }
        }
        #endregion
    }
}
