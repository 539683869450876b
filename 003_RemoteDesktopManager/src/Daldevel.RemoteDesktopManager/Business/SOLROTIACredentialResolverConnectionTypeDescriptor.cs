using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SOLROTIACredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public SOLROTIACredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "SOLROTIA";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialSOLROTIA";
            this.CredentialType = CredentialResolverConnectionType.SOLROTIA;
        }
        #endregion
    }
}
