using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Gives the SSH session of a tunnel entry the host, port, credentials and private key of the entry, and its port forwards;
    /// a tunnel opens no shell.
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
            terminal.OpenShell = false;

            foreach (PortForward forward in connection.Terminal?.PortForwards ?? new PortForward[0])
            {
                switch (forward.Mode)
                {
                    case PortForwardMode.Local:
                        terminal.AddLocalForward(forward.Source, forward.SourcePort, forward.Destination, forward.DestinationPort);
                        break;
                    case PortForwardMode.Remote:
                        terminal.AddRemoteForward(forward.Source, forward.SourcePort, forward.Destination, forward.DestinationPort);
                        break;
                    case PortForwardMode.Dynamic:
                        terminal.AddDynamicForward(forward.Source, forward.SourcePort);
                        break;
                }
            }
        }
        #endregion
    }
}
