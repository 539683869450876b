using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// TeamViewer: a session to the TeamViewer ID and password of the entry's TeamViewer settings.
    /// </summary>
    [Serializable]
    public class TeamViewerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public TeamViewerConnectionTypeDescriptor()
            : base("TeamViewer", ConnectionType.TeamViewer, "TeamViewer")
        {
            this.SupportCredentials = true;
        }
        #endregion

        #region Methods
        public override string GetHost(Connection connection)
        {
            return connection?.TeamViewer.ID;
        }

        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return connection?.TeamViewer.Password;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.TeamViewer.ID = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.TeamViewer.Password = password;
            return true;
        }
        #endregion
    }
}
