using System.IO;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Gives an SSH terminal session the host, port and credentials of the entry it opens: its password and its private key
    /// (kept in the entry or in a file) with the key's passphrase.
    /// </summary>
    public static class EmbeddedSshTerminalConnector
    {
        #region Constants
        private const int DEFAULT_PORT = 22;
        #endregion

        #region Methods
        public static void SetTerminal(SshTerminal terminal, Connection connection)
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

            TerminalConnection settings = connection.Terminal;
            if (settings == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(settings.PrivateKeyData))
            {
                terminal.KeyData = settings.PrivateKeyData;
            }
            else if (!string.IsNullOrEmpty(settings.PrivateKeyFileName) && File.Exists(settings.PrivateKeyFileName))
            {
                terminal.KeyData = File.ReadAllText(settings.PrivateKeyFileName);
            }

            terminal.KeyPassphrase = string.IsNullOrEmpty(settings.PrivateKeyPassPhrase) ? null : SecretStringUtils.FromString(settings.PrivateKeyPassPhrase);
        }
        #endregion
    }
}
