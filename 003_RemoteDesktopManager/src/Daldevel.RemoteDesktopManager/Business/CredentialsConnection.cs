using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class CredentialsConnection
    {
        public CredentialResolverConnectionType CredentialType { get; set; }

        public DataPrivateKeyType PrivateKeyType { get; set; }

        public SecretServerCredentialMode SecretServerCredentialMode { get; set; }

        public string SecretServerDomain { get; set; }

        public string SecretServerDomainField { get; set; }

        public string SecretServerOrganization { get; set; }

        public string SecretServerPasswordField { get; set; }

        public bool SecretServerUseRadiusPassword { get; set; }

        public string SecretServerUsername { get; set; }

        public string SecretServerUsernameField { get; set; }

        public string SecretServerWebUrl { get; set; }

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
    }
}
