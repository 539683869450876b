using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class NativeTelnetConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public NativeTelnetConnectionTypeDescriptor()
        {
            this.Name = "Telnet";
            this.ConnectionType = ConnectionType.Telnet;
            this.SvgName = "NativeTelnet";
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
