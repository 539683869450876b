using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DefaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public DefaultCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Username / Password";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialDefault";
            this.CredentialType = CredentialResolverConnectionType.Default;
        }
        #endregion
    }
}
