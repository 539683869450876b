using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from a Keeper vault.
    /// </summary>
    [Serializable]
    public class KeeperCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public KeeperCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Keeper";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialKeeper";
            this.CredentialType = CredentialResolverConnectionType.KeeperSdk;
        }
        #endregion
    }
}
