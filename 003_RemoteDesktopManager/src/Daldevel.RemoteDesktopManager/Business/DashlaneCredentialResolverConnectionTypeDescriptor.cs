using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Dashlane vault.
    /// </summary>
    [Serializable]
    public class DashlaneCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public DashlaneCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Dashlane";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialDashlane";
            this.CredentialType = CredentialResolverConnectionType.Dashlane;
        }
        #endregion
    }
}
