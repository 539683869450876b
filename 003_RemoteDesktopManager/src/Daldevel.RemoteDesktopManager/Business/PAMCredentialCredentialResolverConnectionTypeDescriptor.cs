using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from the privileged access management of the data source.
    /// </summary>
    [Serializable]
    public class PAMCredentialCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public PAMCredentialCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "PAM credential";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialPAMCredential";
            this.CredentialType = CredentialResolverConnectionType.PAMCredential;
        }
        #endregion
    }
}
