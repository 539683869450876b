using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ZohoVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public ZohoVaultCredentialResolverConnectionTypeDescriptor()
        {
            this.CredentialType = CredentialResolverConnectionType.ZohoVault;
            this.Name = "Zoho Vault";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialZohoVault";
        }
        #endregion
    }
}
