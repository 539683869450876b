namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A login record of a Keeper vault: its identity, its credentials and the private key file that one of its fields names.
    /// </summary>
    public class KeeperRecord
    {
        #region Properties
        public KeeperSecurity.Vault.FolderNode Folder { get; set; }

        public string Login { get; set; }

        public OTPInfo OTPInfo { get; set; }

        public string Password { get; set; }

        public string PrivateKeyFilePath { get; set; }

        public string Title { get; set; }

        public string Uid { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The private key file that the record's field names, with the passphrase settings of the credential entry; null when the record names none.
        /// </summary>
        public DataPrivateKey GetPrivateKey(CredentialsConnection credentialsConnection)
        {
            if (string.IsNullOrEmpty(this.PrivateKeyFilePath))
            {
                return null;
            }

            return new DataPrivateKey
            {
                Type = PrivateKeyType.PrivateKeyFile,
                FileName = this.PrivateKeyFilePath,
                PassPhrase = credentialsConnection?.PrivateKeyPassPhrase,
                PromptForPassPhrase = credentialsConnection?.PrivateKeyPromptForPassPhrase ?? false,
            };
        }
        #endregion
    }
}
