using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Password Manager Pro server.
    /// </summary>
    [Serializable]
    public class PMProCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public PMProCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Password Manager Pro";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialPMPro";
            this.CredentialType = CredentialResolverConnectionType.PMPro;
        }
        #endregion
    }
}
