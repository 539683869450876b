using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SecretServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public SecretServerCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Secret Server";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialSecretServer";
            this.CredentialType = CredentialResolverConnectionType.ThycoticSecretServer;
        }
        #endregion
    }
}
