using System;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// A remote screen session whose protocol engine is a stand-in: it connects to the host's port and shows the state of
    /// that connection; it draws no remote screen and sends no input.
    /// </summary>
    public abstract class TcpSessionControl : SessionControl
    {
        #region Constants
        private const int CONNECT_TIMEOUT = 15000;
        #endregion

        #region Variables
        private TcpClient client;
        #endregion

        #region Properties
        public string Host { get; protected set; }

        public override bool IsConnected => this.client?.Connected ?? false;

        public int Port { get; protected set; }
        #endregion

        #region Methods
        public override void Cancel()
        {
            this.Disconnect();
        }

        public override int Connect()
        {
            if (string.IsNullOrEmpty(this.Host))
            {
                return int.MaxValue;
            }

            this.SetStatus(string.Format("{0} {1}:{2}", UIResources.lblConnectionStatusConnecting, this.Host, this.Port));

            try
            {
                this.client = new TcpClient();
                IAsyncResult result = this.client.BeginConnect(this.Host, this.Port, null, null);

                if (!result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT) || !this.client.Connected)
                {
                    this.Disconnect();
                    return (int)SocketError.TimedOut;
                }

                this.client.EndConnect(result);
                return 0;
            }
            catch (SocketException exception)
            {
                this.Disconnect();
                this.SetStatus(exception.Message);
                return exception.ErrorCode == 0 ? int.MaxValue : exception.ErrorCode;
            }
            catch (ObjectDisposedException)
            {
                return int.MaxValue;
            }
        }

        public override void Disconnect()
        {
            this.client?.Close();
            this.client = null;
            this.SetStatus(UIResources.lblConnectionStatusNotConnected);
        }

        /// <summary>
        /// Reads the host and port of the entry; false when it names no host.
        /// </summary>
        public bool Setup(Connection connection)
        {
            this.Connection = connection;
            this.Host = connection == null ? null : ConnectionTypeService.GetHost(connection);
            this.Port = this.GetPort(connection);

            if (!string.IsNullOrEmpty(this.Host) && this.Host.LastIndexOf(':') > 0 && int.TryParse(this.Host.Substring(this.Host.LastIndexOf(':') + 1), out int port))
            {
                this.Port = port;
                this.Host = this.Host.Substring(0, this.Host.LastIndexOf(':'));
            }

            return !string.IsNullOrEmpty(this.Host);
        }

        protected abstract int GetPort(Connection connection);
        #endregion
    }
}
