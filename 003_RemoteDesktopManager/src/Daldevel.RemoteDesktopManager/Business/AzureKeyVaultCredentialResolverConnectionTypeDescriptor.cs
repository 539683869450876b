using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from the secrets of an Azure key vault.
    /// </summary>
    [Serializable]
    public class AzureKeyVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public AzureKeyVaultCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Azure Key Vault";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialAzureKeyVault";
            this.CredentialType = CredentialResolverConnectionType.AzureKeyVault;
        }
        #endregion
    }
}
