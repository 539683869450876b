using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views
{
    /// <summary>
    /// The settings of one SSH gateway of a terminal entry: the host and the port that the session goes through.
    /// </summary>
    public class SSHGatewayConfigurationView : Grid
    {
        #region Constants
        private const int DEFAULT_PORT = 22;
        #endregion

        #region Variables
        private readonly Entry txtHost = new Entry { Hexpand = true, ActivatesDefault = true };
        private readonly SpinButton spinPort = new SpinButton(1, 65535, 1) { Value = DEFAULT_PORT, Numeric = true };
        #endregion

        #region Constructors
        public SSHGatewayConfigurationView(Connection connection)
        {
            this.RowSpacing = 6;
            this.ColumnSpacing = 12;
            this.BorderWidth = 6;

            this.Attach(new Label(UIResources.gbHost) { Xalign = 0 }, 0, 0, 1, 1);
            this.Attach(this.txtHost, 1, 0, 1, 1);
            this.Attach(new Label("Port") { Xalign = 0 }, 0, 1, 1, 1);
            this.Attach(this.spinPort, 1, 1, 1, 1);
            this.ShowAll();
        }
        #endregion

        #region Methods
        public bool CanSaveFromControls()
        {
            if (string.IsNullOrWhiteSpace(this.txtHost.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

        public void LoadConfiguration(SSHGateway gateway, Connection connection)
        {
            this.txtHost.Text = gateway?.Host ?? string.Empty;
            this.spinPort.Value = gateway?.Port > 0 ? gateway.Port : DEFAULT_PORT;
        }

        public SSHGateway SaveConfiguration()
        {
            return new SSHGateway
            {
                Host = this.txtHost.Text.Trim(),
                Port = this.spinPort.ValueAsInt
            };
        }
        #endregion
    }
}
