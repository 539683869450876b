using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Gives the SSH session of a tunnel entry the host, port, credentials and private key of the entry.
    /// </summary>
    public static class EmbeddedNativeSshTunnelConnector
    {
        #region Methods
        public static void SetupTerminal(SshTerminal terminal, Connection connection)
        {
            if (terminal == null || connection == null)
            {
                return;
            }

            EmbeddedSshTerminalConnector.SetTerminal(terminal, connection);
            terminal.KeyData = connection.Terminal?.PrivateKeyData;
        }
        #endregion
    }
}
