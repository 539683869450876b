using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class NativeSshTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public NativeSshTunnelConnectionTypeDescriptor()
        {
            this.Name = "SSH Tunnel";
            this.ConnectionType = ConnectionType.NativeSshTunnel;
            this.SvgName = "NativeSshTunnel";
            this.SupportEmbedded = true;
        }
        #endregion

        #region Methods
        public override string GetHost(Connection connection)
        {
            return connection?.Terminal.Host;
        }

        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return connection?.Terminal.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.Terminal.Username;
        }
        #endregion
    }
}
