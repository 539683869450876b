using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Gives a Telnet terminal session the host, port and credentials of the entry it opens.
    /// </summary>
    public static class EmbeddedTelnetTerminalConnector
    {
        #region Constants
        private const int DEFAULT_PORT = 23;
        #endregion

        #region Methods
        public static void SetTerminal(TelnetTerminal terminal, Connection connection)
        {
            if (terminal == null || connection == null)
            {
                return;
            }

            string host = ConnectionTypeService.GetHost(connection);
            int port = connection.Terminal?.HostPort ?? 0;

            if (!string.IsNullOrEmpty(host) && host.LastIndexOf(':') > 0 && int.TryParse(host.Substring(host.LastIndexOf(':') + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, host.LastIndexOf(':'));
            }

            terminal.Host = host;
            terminal.Port = port > 0 ? port : DEFAULT_PORT;
            terminal.UserName = ConnectionTypeService.GetHostUserName(connection);

            string password = ConnectionTypeService.GetHostPassword(connection);
            terminal.Password = string.IsNullOrEmpty(password) ? null : SecretStringUtils.FromString(password);
        }
        #endregion
    }
}
