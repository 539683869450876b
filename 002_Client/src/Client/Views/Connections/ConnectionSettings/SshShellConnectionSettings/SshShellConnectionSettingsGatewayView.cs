using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public partial class SshShellConnectionSettingsGatewayView
    {
        private void LoadSettings(Connection connection)
        {
            chkUseSSHGateway.Active = connection.Terminal.UseSSHGateway;
            storeSSHGateway.Clear();

            foreach (SSHGateway gateway in connection.Terminal.SSHGateways ?? new SSHGateway[0])
            {
                storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
            }
        }
    }
}
