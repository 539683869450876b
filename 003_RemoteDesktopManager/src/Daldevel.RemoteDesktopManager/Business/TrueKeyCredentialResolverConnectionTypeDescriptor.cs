using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TrueKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public TrueKeyCredentialResolverConnectionTypeDescriptor()
        {
            this.CredentialType = CredentialResolverConnectionType.TrueKey;
            this.Name = "True Key";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialTrueKey";
        }
        #endregion
    }
}
