using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// The settings page of a remote desktop (RDP) entry: the fields that the RDP session and the RDP files read
    /// (host, with its port when not the default one, user name, domain, password and gateway).
    /// </summary>
    [EditorForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    public class RDPConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int DEFAULT_PORT = 3389;
        #endregion

        #region Fields
#pragma warning disable CS0649
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly SpinButton spnPort;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtGatewayHostname;
#pragma warning restore CS0649
        private readonly Connection connection;
        #endregion

        #region Constructors
        public RDPConnectionSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private RDPConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            string host = this.txtHost.Text.Trim();

            if (string.IsNullOrEmpty(host))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            this.connection.Host = this.spnPort.ValueAsInt == DEFAULT_PORT ? host : host + ":" + this.spnPort.ValueAsInt;
            this.connection.UserName = this.txtUserName.Text;
            this.connection.Domain = this.txtDomain.Text;
            this.connection.Password = this.txtPassword.Text;
            this.connection.RDP.GatewayHostname = this.txtGatewayHostname.Text;

            return true;
        }

        /// <summary>
        /// Shows the entry's fields; a port written after the host ("host:port") shows in the port field.
        /// </summary>
        private void LoadSettings()
        {
            string host = this.connection.Host ?? string.Empty;
            int port = DEFAULT_PORT;
            int separator = host.LastIndexOf(':');

            if (separator > 0 && int.TryParse(host.Substring(separator + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, separator);
            }

            this.txtHost.Text = host;
            this.spnPort.Value = port;
            this.txtUserName.Text = this.connection.UserName ?? string.Empty;
            this.txtDomain.Text = this.connection.Domain ?? string.Empty;
            this.txtPassword.Text = this.connection.Password ?? string.Empty;
            this.txtGatewayHostname.Text = this.connection.RDP.GatewayHostname ?? string.Empty;
        }
        #endregion
    }
}
