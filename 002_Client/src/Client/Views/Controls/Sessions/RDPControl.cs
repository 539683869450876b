using Client.Enums;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// An RDP session over the native RDP engine of 004_NativeSessions, with its reconnection and smart sizing settings.
    /// </summary>
    public class RDPControl : SessionControl
    {
        #region Constants
        private const int DEFAULT_PORT = 3389;
        private const int MAX_RECONNECT_ATTEMPTS = 20;
        #endregion

        #region Variables
        private RDPConfiguration configuration;
        private RDPSession session;
        #endregion

        #region Events
        public event ErrorCodeReceived ErrorCodeReceived;
        #endregion

        #region Properties
        public bool AttemptingToReconnect { get; set; }

        public bool AutoReconnectEnabled { get; set; } = true;

        public int AutoReconnectionAttemps { get; private set; } = MAX_RECONNECT_ATTEMPTS;

        public override bool IsConnected => this.session?.IsRunning ?? false;

        public bool SmartReconnectActivated { get; set; }

        public bool SmartReconnecting { get; set; }

        public bool SmartSizingActivated
        {
            get => this.configuration?.SmartSizing ?? false;
            set
            {
                if (this.configuration != null)
                {
                    this.configuration.SmartSizing = value;
                }
            }
        }
        #endregion

        #region Methods
        public override void Cancel()
        {
            this.Disconnect();
        }

        /// <summary>
        /// Whether the view now has another size than the remote screen, so that a smart resize reconnects at the new size.
        /// </summary>
        public bool CheckForSmartReconnect(Gdk.Rectangle allocation)
        {
            return this.session != null && allocation.Width > 0 && allocation.Height > 0
                && (allocation.Width + (allocation.Width % 2) != this.session.Width || allocation.Height != this.session.Height);
        }

        public override int Connect()
        {
            if (this.configuration == null || string.IsNullOrEmpty(this.configuration.Host))
            {
                return int.MaxValue;
            }

            if (this.AttemptingToReconnect && this.AutoReconnectionAttemps > 0)
            {
                this.AutoReconnectionAttemps--;
            }

            this.SetStatus(string.Format("{0} {1}:{2}", this.AttemptingToReconnect ? UIResources.lblConnectionStatusReconnecting : UIResources.lblConnectionStatusConnecting, this.configuration.Host, this.configuration.Port));

            Gdk.Rectangle allocation = this.Allocation;
            this.session = new RDPSession
            {
                Configuration = this.configuration,
                Width = this.SmartReconnectActivated && allocation.Width > 1 ? allocation.Width : this.SessionView.ScreenWidth,
                Height = this.SmartReconnectActivated && allocation.Height > 1 ? allocation.Height : this.SessionView.ScreenHeight,
                ErrorCodeReceived = code => this.ErrorCodeReceived?.Invoke(code)
            };

            RDPConnectionResult result = this.session.Connect();

            if (!result.Succesful)
            {
                this.session = null;
                this.SetStatus(UIResources.lblConnectionStatusNotConnected);
                return result.ErrorCode == 0 ? int.MaxValue : result.ErrorCode;
            }

            this.SessionView.ScreenWidth = this.session.Width;
            this.SessionView.ScreenHeight = this.session.Height;
            this.session.StartUpdateProcess();
            return 0;
        }

        public override void Disconnect()
        {
            this.session?.Disconnect();
            this.session = null;
            this.SetStatus(UIResources.lblConnectionStatusNotConnected);
        }

        /// <summary>
        /// Logs the user off the remote session: the session ends.
        /// </summary>
        public void LogOffMacro()
        {
            this.Disconnect();
        }

        public void ResetReconnectAttemps()
        {
            this.AutoReconnectionAttemps = MAX_RECONNECT_ATTEMPTS;
        }

        /// <summary>
        /// Reads the host, port and credentials of the entry; false when it names no host.
        /// </summary>
        public bool Setup(Connection connection, OpenConnectionMode mode)
        {
            this.Connection = connection;

            if (connection == null)
            {
                return false;
            }

            string host = ConnectionTypeService.GetHost(connection);
            int port = DEFAULT_PORT;

            if (!string.IsNullOrEmpty(host) && host.LastIndexOf(':') > 0 && int.TryParse(host.Substring(host.LastIndexOf(':') + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, host.LastIndexOf(':'));
            }

            CredentialInfo credentials = ConnectionTypeService.GetHostCredentialInfo(connection);

            this.configuration = new RDPConfiguration
            {
                Host = host,
                Port = port,
                Username = credentials.UserName,
                Password = credentials.Password,
                Domain = credentials.Domain,
                ScreenColor = 32,
                SmartSizing = true,
                UseTLS = true,
                UseNLA = true,
                RedirectClipboard = true,
                GatewayHostname = connection.RDP?.GatewayHostname
            };

            this.DisplayStyle = DisplayStyle.Scale;
            return !string.IsNullOrEmpty(host);
        }
        #endregion
    }
}
