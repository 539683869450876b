// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: a terminal session over a TCP connection,
// shown in its terminal control (the session is a widget). Telnet runs over it; the SSH session replaces the connection
// with SSH.NET's.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Daldevel.Protocols
{
    public abstract class NetworkTerminal : Gtk.EventBox, ITerminalView
    {
        #region Constants
        private const int CONNECT_TIMEOUT = 15000;
        #endregion

        #region Variables
        private TcpClient client;
        #endregion

        #region Constructors
        protected NetworkTerminal()
        {
            this.TerminalControl.Input += this.OnInput;
            this.Add(this.TerminalControl);
        }
        #endregion

        #region Delegates
        public delegate void LogHandler(object sender, LogType type, string message);

        public delegate SecretString NeedPasswordHandler(object sender);
        #endregion

        #region Events
        public event EventHandler Connected;

        public event EventHandler Disconnected;

        public event LogHandler Log;

        public event NeedPasswordHandler NeedPassword;
        #endregion

        #region Properties
        public CompletionCode DisconnectionReason { get; protected set; } = CompletionCode.Success;

        public string Host { get; set; }

        public SecretString Password { get; set; }

        public int Port { get; set; }

        public VT100Terminal TerminalControl { get; } = new VT100Terminal();

        public string UserName { get; set; }

        protected abstract int DefaultPort { get; }

        /// <summary>
        /// The port connected to: the one given, else the protocol's default.
        /// </summary>
        protected int HostPort => this.Port > 0 ? this.Port : this.DefaultPort;

        protected NetworkStream Stream => this.client?.GetStream();
        #endregion

        #region Methods
        /// <summary>
        /// Connects to the host; false when it can't be reached.
        /// </summary>
        public virtual bool Connect()
        {
            int port = this.HostPort;

            if (string.IsNullOrEmpty(this.Host))
            {
                this.WriteLog(LogType.Failure, "No host to connect to.");
                return false;
            }

            if (!string.IsNullOrEmpty(this.UserName) && this.Password == null)
            {
                this.Password = this.NeedPassword?.Invoke(this);
            }

            try
            {
                this.client = new TcpClient();
                IAsyncResult result = this.client.BeginConnect(this.Host, port, null, null);

                if (!result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT) || !this.client.Connected)
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }

                this.client.EndConnect(result);
            }
            catch (Exception exception) when (exception is SocketException || exception is IOException || exception is ObjectDisposedException)
            {
                this.client?.Close();
                this.client = null;
                this.WriteLog(LogType.Failure, exception.Message);
                this.TerminalControl.Write(string.Format("Unable to connect to {0}:{1}: {2}\r\n", this.Host, port, exception.Message));
                return false;
            }

            this.TerminalControl.Write(string.Format("Connected to {0}:{1}.\r\n", this.Host, port));
            TcpClient connection = this.client;
            new Thread(() => this.ReceiveLoop(connection)) { IsBackground = true }.Start();
            this.RaiseConnected();
            return true;
        }

        public virtual void Disconnect()
        {
            TcpClient connection = this.client;
            this.client = null;

            if (connection == null)
            {
                return;
            }

            connection.Close();
            this.DisconnectionReason = CompletionCode.Success;
            this.RaiseDisconnected();
        }

        /// <summary>
        /// Reads what the host sends until the connection ends, showing what the protocol lets through.
        /// </summary>
        protected abstract void Receive(NetworkStream stream);

        /// <summary>
        /// Sends what the user typed; the engines that take no input drop it.
        /// </summary>
        protected virtual void Send(NetworkStream stream, string text)
        {
        }

        /// <summary>
        /// Sends what the user typed to the session.
        /// </summary>
        protected virtual void SendInput(string text)
        {
            NetworkStream stream = this.Stream;

            if (stream == null)
            {
                return;
            }

            try
            {
                this.Send(stream, text);
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException)
            {
                this.WriteLog(LogType.Failure, exception.Message);
            }
        }

        protected SecretString AskPassword()
        {
            return this.NeedPassword?.Invoke(this);
        }

        protected void RaiseConnected()
        {
            this.TerminalControl.IsSessionConnected = true;
            this.Connected?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseDisconnected()
        {
            this.TerminalControl.IsSessionConnected = false;
            this.Disconnected?.Invoke(this, EventArgs.Empty);
        }

        protected void WriteLog(LogType type, string message)
        {
            this.Log?.Invoke(this, type, message);
        }

        private void OnInput(object sender, string text)
        {
            this.SendInput(text);
        }

        private void ReceiveLoop(TcpClient connection)
        {
            try
            {
                this.Receive(connection.GetStream());
            }
            catch (Exception exception) when (exception is IOException || exception is ObjectDisposedException || exception is InvalidOperationException)
            {
            }

            if (this.client == connection)
            {
                this.client = null;
                connection.Close();
                this.RaiseDisconnected();
            }
        }
        #endregion
    }
}
