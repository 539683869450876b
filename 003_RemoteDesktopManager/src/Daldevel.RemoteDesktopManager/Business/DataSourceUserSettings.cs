using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataSourceUserSettings
    {
        public string SecurityProviderName { get; set; }

        public string SecurityProviderSettings { get; set; }

        public string BitwardenCustomUrl { get; set; }

        public string MyPersonalCredentialsDomain { get; set; }

        public string MyPersonalCredentialsPassword { get; set; }

        public string MyPersonalCredentialsUserName { get; set; }

        public string GoogleDriveEmail { get; set; }

        public string HubPassword { get; set; }

        public string HubUrl { get; set; }

        public string HubUsername { get; set; }

        public string SolroTiarkAimApplicationID { get; set; }

        public string DashlanePassword { get; set; }

        public string DashlaneUki { get; set; }

        public string DashlaneUsername { get; set; }

        public bool SolroTiarkAppendRSASecurIDCodeToPassword { get; set; }

        public string SolroTiarkPassword { get; set; }

        public string SolroTiarkRSASecurIDConnectionID { get; set; }

        public string SolroTiarkUsername { get; set; }

        public string BitwardenPassword { get; set; }

        public string BitwardenUsername { get; set; }

        public string OnePasswordPassword { get; set; }

        public string OnePasswordSecretKey { get; set; }

        public string OnePasswordUsername { get; set; }

        public string SecretServerUsername { get; set; }

        public string AzureKeyVaultClientID { get; set; }

        public string AzureKeyVaultClientSecret { get; set; }

        public string KasperskyEmail { get; set; }

        public string KasperskyMasterPassword { get; set; }

        public string KasperskyPassword { get; set; }

        public string KeeperPassword { get; set; }

        public string KeeperUsername { get; set; }

        public PMProToken[] PMProTokenArray { get; set; } = new PMProToken[0];

        public string PleasantPasswordServerPassword { get; set; }

        public decimal PleasantPasswordServerPort { get; set; } = 10001;

        public string PleasantPasswordServerUserName { get; set; }

        public string PleasantPasswordServerWebUrl { get; set; }

        public string RSASecurIDPin { get; set; }

        public string RSASecurIDUsername { get; set; }

        public string SOLROTIAPassword { get; set; }

        public string SOLROTIAUsername { get; set; }

        public string TeamPassApiKey { get; set; }

        public string PasswordstateCredentialID { get; set; }

        public CredentialMode PasswordstateCredentialMode { get; set; }

        public string PasswordstateDomain { get; set; }

        public string PasswordstatePassword { get; set; }

        public string PasswordstateUsername { get; set; }

        public string SecretServerDomain { get; set; }

        public string SecretServerPassword { get; set; }
    }
}
