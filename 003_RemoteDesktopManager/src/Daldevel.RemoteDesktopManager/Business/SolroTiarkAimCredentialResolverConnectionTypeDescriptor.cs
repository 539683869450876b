using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SolroTiarkAimCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public SolroTiarkAimCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Solro Tiark AIM";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialSolroTiarkAim";
            this.CredentialType = CredentialResolverConnectionType.SolroTiarkAAM;
            this.SubType = "AIM";
        }
        #endregion
    }
}
