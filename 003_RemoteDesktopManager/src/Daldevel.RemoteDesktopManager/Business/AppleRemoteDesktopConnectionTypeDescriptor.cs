using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Apple Remote Desktop: a VNC session to a Mac; its host, port, user and password are the entry's VNC settings.
    /// </summary>
    [Serializable]
    public class AppleRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public AppleRemoteDesktopConnectionTypeDescriptor()
            : base("Apple Remote Desktop (ARD)", ConnectionType.AppleRemoteDesktop, "AppleRemoteDesktop")
        {
            this.SupportCredentials = true;
        }
        #endregion

        #region Methods
        public override string GetHost(Connection connection)
        {
            return connection?.VNC.Host;
        }

        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return connection?.VNC.MsPassword;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.VNC.MsUser;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.VNC.Host = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.VNC.MsPassword = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.VNC.MsUser = userName;
        }
        #endregion
    }
}
