using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Pleasant Password Server.
    /// </summary>
    [Serializable]
    public class PleasantPasswordCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public PleasantPasswordCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Pleasant Password Server";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialPleasantPassword";
            this.CredentialType = CredentialResolverConnectionType.PleasantPassword;
        }
        #endregion
    }
}
