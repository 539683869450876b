using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Kaspersky Password Manager vault.
    /// </summary>
    [Serializable]
    public class KasperskyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public KasperskyCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Kaspersky Password Manager";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialKaspersky";
            this.CredentialType = CredentialResolverConnectionType.Kaspersky;
        }
        #endregion
    }
}
