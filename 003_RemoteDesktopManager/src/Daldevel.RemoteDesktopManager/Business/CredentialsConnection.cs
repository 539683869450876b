using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class CredentialsConnection
    {
        public CredentialResolverConnectionType CredentialType { get; set; }

        public string MnemonicPassword { get; set; }

        public bool CanUseInsecure { get; set; }

        public string DashlaneAccountID { get; set; }

        public bool DashlaneAlwaysPromptWithList { get; set; }

        public string DashlanePassword { get; set; }

        public string DashlaneUKI { get; set; }

        public bool DashlaneUseMyAccountSettings { get; set; }

        public string DashlaneUsername { get; set; }

        public bool PassPortalPromptForOrganizationPassphrase { get; set; }

        public bool PassPortalPromptWithPasswordList { get; set; }

        public string SolroTiarkAccountID { get; set; }

        public SolroTiarkApiVersion SolroTiarkApiVersion { get; set; }

        public SolroTiarkAuthenticationMode SolroTiarkAuthenticationMode { get; set; }

        public SolroTiarkDomainField SolroTiarkDomainField { get; set; }

        public SolroTiarkDomainSearchMethod SolroTiarkDomainSearchMethod { get; set; }

        public System.Collections.Generic.List<PasswordListItem> PasswordList { get; set; } = new System.Collections.Generic.List<PasswordListItem>();

        public string PasswordSafeDatabase { get; set; }

        public DataPrivateKeyType PrivateKeyType { get; set; }

        public bool PromptForCredential { get; set; }

        public bool PromptForPassword { get; set; }

        public SecretServerCredentialMode SecretServerCredentialMode { get; set; }

        public string SecretServerDomain { get; set; }

        public string SecretServerDomainField { get; set; }

        public string SecretServerFilter { get; set; }

        public string SecretServerName { get; set; }

        public string SecretServerOrganization { get; set; }

        public string SecretServerPasswordField { get; set; }

        public string SecretServerPrivateKeyModeDomain { get; set; }

        public string SecretServerPrivateKeyModePassword { get; set; }

        public string SecretServerPrivateKeyModeUsername { get; set; }

        public string SecretServerTemplate { get; set; }

        public bool SecretServerTrimMachineDomainAfterFirstDot { get; set; }

        public bool SecretServerUseRadiusPassword { get; set; }

        public string SecretServerUsername { get; set; }

        public string SecretServerUsernameField { get; set; }

        public string SecretServerWebUrl { get; set; }

        public bool SecretServerAlwaysAskPassword { get; set; }

        public SecretServerCredentialMethod SecretServerCredentialMethod { get; set; }

        public string SecretServerPassword { get; set; }

        public bool SecretServerSearchIsExactMatch { get; set; }

        public SecretServerTwoFactorMode SecretServerTwoFactorMode { get; set; }

        public bool SecretServerUseMyAccountSettings { get; set; }

        public bool SecretServerUseWindowsAuthentication { get; set; }

        public string SolroTiarkAimFolder { get; set; }

        public string SolroTiarkAimObject { get; set; }

        public string SolroTiarkAimSafeName { get; set; }

        public string SolroTiarkAimUrl { get; set; }

        public bool SolroTiarkAimUseMyAccountSettings { get; set; }

        public bool SOLROTIAAlwaysAskPassword { get; set; }

        public Constants.ClientCertificateAuthentication SOLROTIAClientCertificateAuthentication { get; set; }

        public string SOLROTIAClientCertificateThumbprint { get; set; }

        public string SOLROTIACredentialName { get; set; }

        public string SOLROTIAFilter { get; set; }

        public DefaultBoolean SOLROTIANameFilteringCaseSensitive { get; set; }

        public Constants.SolrotiaNameFilteringMode SOLROTIANameFilteringMode { get; set; }

        public string SOLROTIAPassword { get; set; }

        public string SOLROTIARepositoryName { get; set; }

        public string SolroTiarkAAMConnectionID { get; set; }

        public bool SolroTiarkAlwaysPromptWithList { get; set; }

        public bool SolroTiarkAppendRSASecurIDCodeToPassword { get; set; }

        public bool SolroTiarkAskForReason { get; set; }

        public bool SolroTiarkAskForTicket { get; set; }

        public string SolroTiarkDomainCustomField { get; set; }

        public string SolroTiarkKeywords { get; set; }

        public string SolroTiarkPassword { get; set; }

        public string SolroTiarkRSASecurIDConnectionID { get; set; }

        public string SolroTiarkSafeName { get; set; }

        public string SolroTiarkTicketingSystem { get; set; }

        public string SolroTiarkUrl { get; set; }

        public bool SolroTiarkUseMyAccountSettings { get; set; }

        public string SolroTiarkUsername { get; set; }

        public string SolroTiarkVirtualDirectoryName { get; set; }

        public string SOLROTIAServer { get; set; }

        public bool SOLROTIAUseAzureADAuthentication { get; set; }

        public bool SOLROTIAUseMyAccountSettings { get; set; }

        public string SOLROTIAUsername { get; set; }

        public bool SOLROTIAUseWindowsAuthentication { get; set; }

        public string TrueKeyAccountID { get; set; }

        public string TrueKeyAccountTitle { get; set; }

        public bool TrueKeyAlwaysPromptWithList { get; set; }

        public string TrueKeyEmail { get; set; }

        public string TrueKeyPassword { get; set; }

        public bool UseMyAccountSettings { get; set; }

        public OTPCodeSize OTPCodeSize { get; set; }

        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        public string OTPKey { get; set; }

        public string OTPQRCodeAccountName { get; set; }

        public string OTPQRCodeApplicationName { get; set; }

        public int OTPTimeStep { get; set; } = 30;

        public string Domain { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Whether the entry holds no credentials of its own (no user name, domain nor password).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsEmptyEmbeddedCredentials => string.IsNullOrEmpty(this.UserName) && string.IsNullOrEmpty(this.Domain) && string.IsNullOrEmpty(this.Password);

        public string ZohoVaultAccountID { get; set; }

        public string ZohoVaultAccountName { get; set; }

        public bool ZohoVaultAlwaysPromptForPassword { get; set; }

        public bool ZohoVaultAlwaysPromptWithList { get; set; }

        public string ZohoVaultPassphrase { get; set; }

        public string ZohoVaultPassword { get; set; }

        public string ZohoVaultUsername { get; set; }

        public bool AzureKeyVaultAlwaysPromptWithList { get; set; }

        public string AzureKeyVaultClientID { get; set; }

        public string AzureKeyVaultClientSecret { get; set; }

        public string AzureKeyVaultSecretName { get; set; }

        public string AzureKeyVaultURL { get; set; }

        public bool AzureKeyVaultUseMyAccountSettings { get; set; }

        public string AzureKeyVaultUsername { get; set; }

        public CredentialHostResolvingSource HostCredentialSource { get; set; }

        public CredentialHostResolvingSource HostSource { get; set; }

        public string KasperskyAccountID { get; set; }

        public bool KasperskyAlwaysPromptForMasterPassword { get; set; }

        public bool KasperskyAlwaysPromptForPassword { get; set; }

        public bool KasperskyAlwaysPromptWithList { get; set; }

        public string KasperskyCredentialID { get; set; }

        public string KasperskyEmail { get; set; }

        public string KasperskyMasterPassword { get; set; }

        public string KasperskyPassword { get; set; }

        public bool KasperskyUseMyAccountSettings { get; set; }

        public string KeeperAccountId { get; set; }

        public bool KeeperAlwaysPromptForPassword { get; set; }

        public bool KeeperAlwaysPromptWithList { get; set; }

        public string KeeperEnterpriseDomain { get; set; }

        public KeeperLoginType KeeperLoginType { get; set; }

        public string KeeperPassword { get; set; }

        public KeeperPrivateKeyType KeeperPrivateKeyType { get; set; }

        public bool KeeperUseAlternatePassword { get; set; }

        public bool KeeperUseMyAccountSettings { get; set; }

        public string KeeperUsername { get; set; }

        public string PMProAccountID { get; set; }

        public string PMProAccountName { get; set; }

        public string PMProAuthToken { get; set; }

        public string PMProResourceID { get; set; }

        public string PMProResourceName { get; set; }

        public string PleasantPasswordServerCredentialID { get; set; }

        public string PleasantPasswordServerPassword { get; set; }

        public decimal PleasantPasswordServerPort { get; set; } = 10001;

        public string PleasantPasswordServerUserName { get; set; }

        public string PleasantPasswordServerWebUrl { get; set; }

        public string PrivateKeyOverridePassword { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string RSASecurIDPin { get; set; }

        public bool RSASecurIDUseMyAccountSettings { get; set; }

        public string RSASecurIDUsername { get; set; }

        public bool SOLROTIAAlwaysPromptWithList { get; set; }

        public string SOLROTIACredentialId { get; set; }

        public SOLROTIAMethod SOLROTIAMethod { get; set; }

        public string SOLROTIARepositoryID { get; set; }

        public string SecretServerSecretId { get; set; }

        public long StickyPasswordAccountId { get; set; }

        public string StickyPasswordAccountName { get; set; }

        public bool StickyPasswordAlwaysPromptForPassword { get; set; }

        public bool StickyPasswordAlwaysPromptWithList { get; set; }

        public string StickyPasswordCredentialUsername { get; set; }

        public string StickyPasswordPassword { get; set; }

        public string StickyPasswordUsername { get; set; }

        public string TeamPassAccount { get; set; }

        public string TeamPassAccountID { get; set; }

        public bool TeamPassAlwaysPromptWithList { get; set; }

        public string TeamPassApiKey { get; set; }

        public string TeamPassHost { get; set; }

        public bool TeamPassUsePersonalCredential { get; set; }

        public string TeamPassUsername { get; set; }

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        /// <summary>
        /// The private key that this private key credential entry holds, as data or as a file.
        /// </summary>
        public DataPrivateKey ToPrivateKey()
        {
            var privateKey = new DataPrivateKey
            {
                Data = this.PrivateKeyData,
                FileName = this.PrivateKeyFileName,
                PassPhrase = this.PrivateKeyPassPhrase,
                PromptForPassPhrase = this.PrivateKeyPromptForPassPhrase,
                Type = Daldevel.RemoteDesktopManager.PrivateKeyType.None,
            };

            if (!string.IsNullOrEmpty(this.PrivateKeyData))
            {
                privateKey.Type = Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateKeyData;
            }
            else if (!string.IsNullOrEmpty(this.PrivateKeyFileName))
            {
                privateKey.Type = Daldevel.RemoteDesktopManager.PrivateKeyType.PrivateKeyFile;
            }

            return privateKey;
        }

        public string ConnectionSubType { get; set; }

        public decimal PMProPort { get; set; }

        public string PMProWebUrl { get; set; }

        public bool UseMyAccountSettingsForHost { get; set; }

        public CredentialsConnection Clone()
        {
            var clone = (CredentialsConnection)this.MemberwiseClone();
            clone.PasswordList = new System.Collections.Generic.List<PasswordListItem>(this.PasswordList);
            return clone;
        }
    }
}
