using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Sticky Password vault.
    /// </summary>
    [Serializable]
    public class StickyPasswordCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public StickyPasswordCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Sticky Password";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialStickyPassword";
            this.CredentialType = CredentialResolverConnectionType.StickyPassword;
        }
        #endregion
    }
}
