using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SolroTiarkCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public SolroTiarkCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "SolroTiark";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialSolroTiark";
            this.CredentialType = CredentialResolverConnectionType.SolroTiarkAAM;
        }
        #endregion
    }
}
