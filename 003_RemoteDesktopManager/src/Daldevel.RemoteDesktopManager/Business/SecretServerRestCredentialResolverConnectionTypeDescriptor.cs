using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SecretServerRestCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public SecretServerRestCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Secret Server (REST)";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialSecretServer";
            this.CredentialType = CredentialResolverConnectionType.SecretServerRest;
        }
        #endregion
    }
}
