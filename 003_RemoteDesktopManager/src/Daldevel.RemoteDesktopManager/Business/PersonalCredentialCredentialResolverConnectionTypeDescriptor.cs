using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from the personal credential entry of the user.
    /// </summary>
    [Serializable]
    public class PersonalCredentialCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public PersonalCredentialCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "My personal credentials";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialPersonalCredential";
            this.CredentialType = CredentialResolverConnectionType.PersonalCredential;
        }
        #endregion
    }
}
