using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TeamPassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public TeamPassCredentialResolverConnectionTypeDescriptor()
        {
            this.CredentialType = CredentialResolverConnectionType.TeamPass;
            this.Name = "TeamPass";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialTeamPass";
        }
        #endregion
    }
}
