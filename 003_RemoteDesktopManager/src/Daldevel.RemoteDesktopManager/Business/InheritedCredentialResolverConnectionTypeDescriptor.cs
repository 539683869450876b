using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from the credentials of the folders above the entry that uses it.
    /// </summary>
    [Serializable]
    public class InheritedCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public InheritedCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Inherited";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialInherited";
            this.CredentialType = CredentialResolverConnectionType.Inherited;
        }
        #endregion
    }
}
