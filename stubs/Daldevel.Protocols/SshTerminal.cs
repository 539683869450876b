// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: an SSH terminal session, handed on to SSH.NET.
// It signs in with the private key and the password it is given (keyboard-interactive questions go to the user), opens a
// shell on a pseudo-terminal whose output it shows in the terminal control and to which what the user types goes, and
// starts the port forwards it is given (local, remote, dynamic). The server's key is accepted as the handlers answer. The
// pseudo-terminal takes the size of the terminal control and follows it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Daldevel.Protocols
{
    public class SshTerminal : NetworkTerminal
    {
        #region Constants
        private const int CONNECT_TIMEOUT = 15;
        #endregion

        #region Variables
        private readonly List<ForwardedPort> forwardedPorts = new List<ForwardedPort>();
        private SshClient client;
        private ShellStream shell;
        #endregion

        #region Delegates
        public delegate SecretString NeedJumpPasswordHandler(object sender, SshJump jump);

        public delegate string NeedUserHandler(object sender);

        public delegate SshIsServerKnownResponse SshIsServerKnownHandler(object sender, string host, int port, string key);

        public delegate SshServerAuthenticationResponse SshServerAuthenticationHandler(object sender, SshServerAuthenticationCode code, string fingerprint);

        public delegate void SshInteractiveHandler(object sender, SshInteractive interactive);
        #endregion

        #region Events
        public event NeedJumpPasswordHandler NeedJumpKeyPassword;

        public event NeedJumpPasswordHandler NeedJumpPassword;

        public event NeedPasswordHandler NeedKeyPassword;

        public event NeedPasswordHandler NeedProxyPassword;

        public event NeedUserHandler NeedUser;

        public event SshInteractiveHandler SshInteractive;

        public event SshIsServerKnownHandler SshIsServerKnown;

        public event SshServerAuthenticationHandler SshServerAuthentication;
        #endregion

        #region Properties
        /// <summary>
        /// The private key that the session signs in with (OpenSSH, PEM or PuTTY text).
        /// </summary>
        public string KeyData { get; set; }

        /// <summary>
        /// The passphrase of the private key; asked through NeedKeyPassword when the key needs one.
        /// </summary>
        public SecretString KeyPassphrase { get; set; }

        /// <summary>
        /// Whether a shell is opened in the terminal; a tunnel only forwards its ports.
        /// </summary>
        public bool OpenShell { get; set; } = true;

        protected override int DefaultPort => 22;
        #endregion

        #region Constructors
        public SshTerminal()
        {
            this.TerminalControl.Resized += (sender, args) => this.OnResized();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Forwards a port of this machine (bound host and port) to a host and port reached from the server.
        /// </summary>
        public void AddLocalForward(string boundHost, int boundPort, string host, int port)
        {
            this.forwardedPorts.Add(new ForwardedPortLocal(BoundHost(boundHost), (uint)boundPort, host, (uint)port));
        }

        /// <summary>
        /// Forwards a port of the server (bound host and port) to a host and port reached from this machine.
        /// </summary>
        public void AddRemoteForward(string boundHost, int boundPort, string host, int port)
        {
            this.forwardedPorts.Add(new ForwardedPortRemote(BoundHost(boundHost), (uint)boundPort, host, (uint)port));
        }

        /// <summary>
        /// A SOCKS proxy on a port of this machine whose connections leave from the server.
        /// </summary>
        public void AddDynamicForward(string boundHost, int boundPort)
        {
            this.forwardedPorts.Add(new ForwardedPortDynamic(BoundHost(boundHost), (uint)boundPort));
        }

        /// <summary>
        /// Connects, signs in and opens the shell and the port forwards; false when any of it fails (the reason is shown).
        /// </summary>
        public override bool Connect()
        {
            int port = this.HostPort;

            if (string.IsNullOrEmpty(this.Host))
            {
                this.WriteLog(LogType.Failure, "No host to connect to.");
                return false;
            }

            if (string.IsNullOrEmpty(this.UserName))
            {
                this.UserName = this.NeedUser?.Invoke(this);
            }

            try
            {
                var info = new ConnectionInfo(this.Host, port, this.UserName ?? string.Empty, this.GetAuthenticationMethods().ToArray())
                {
                    Timeout = TimeSpan.FromSeconds(CONNECT_TIMEOUT),
                };
                this.client = new SshClient(info);
                this.client.HostKeyReceived += this.OnHostKeyReceived;
                this.client.ErrorOccurred += (sender, args) => this.OnClosed(args.Exception.Message);
                this.client.Connect();

                if (this.OpenShell)
                {
                    this.shell = this.client.CreateShellStream("xterm", (uint)this.TerminalControl.Columns, (uint)this.TerminalControl.Rows, 0, 0, 4096);
                    Decoder decoder = Encoding.UTF8.GetDecoder();
                    this.shell.DataReceived += (sender, args) => this.Show(decoder, args.Data);
                    this.shell.Closed += (sender, args) => this.OnClosed(null);
                }

                foreach (ForwardedPort forwardedPort in this.forwardedPorts)
                {
                    this.client.AddForwardedPort(forwardedPort);
                    forwardedPort.Start();
                    this.TerminalControl.Write(Describe(forwardedPort) + "\r\n");
                    this.WriteLog(LogType.Info, Describe(forwardedPort));
                }
            }
            catch (Exception exception) when (exception is SshException || exception is SocketException || exception is IOException || exception is ObjectDisposedException || exception is InvalidOperationException || exception is ArgumentException)
            {
                this.Close();
                this.WriteLog(LogType.Failure, exception.Message);
                this.TerminalControl.Write(string.Format("Unable to connect to {0}:{1}: {2}\r\n", this.Host, port, exception.Message));
                return false;
            }

            this.WriteLog(LogType.Info, string.Format("Connected to {0}:{1} as {2}.", this.Host, port, this.UserName));
            this.RaiseConnected();
            return true;
        }

        public override void Disconnect()
        {
            this.OnClosed(null);
        }

        protected override void Receive(NetworkStream stream)
        {
        }

        protected override void SendInput(string text)
        {
            ShellStream stream = this.shell;

            if (stream == null || string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                stream.Write(text);
                stream.Flush();
            }
            catch (Exception exception) when (exception is SshException || exception is IOException || exception is ObjectDisposedException)
            {
                this.WriteLog(LogType.Failure, exception.Message);
            }
        }

        /// <summary>
        /// The address a forward listens on: the one given, else this machine's loopback only.
        /// </summary>
        private static string BoundHost(string boundHost)
        {
            return string.IsNullOrEmpty(boundHost) ? "127.0.0.1" : boundHost;
        }

        private static string Describe(ForwardedPort forwardedPort)
        {
            switch (forwardedPort)
            {
                case ForwardedPortLocal local:
                    return string.Format("Forwarding {0}:{1} to {2}:{3}", local.BoundHost, local.BoundPort, local.Host, local.Port);
                case ForwardedPortRemote remote:
                    return string.Format("Forwarding remote {0}:{1} to {2}:{3}", remote.BoundHost, remote.BoundPort, remote.Host, remote.Port);
                case ForwardedPortDynamic dynamic:
                    return string.Format("SOCKS proxy on {0}:{1}", dynamic.BoundHost, dynamic.BoundPort);
                default:
                    return forwardedPort.ToString();
            }
        }

        private void Close()
        {
            SshClient connection = this.client;
            ShellStream stream = this.shell;
            this.client = null;
            this.shell = null;

            foreach (ForwardedPort forwardedPort in this.forwardedPorts)
            {
                try
                {
                    if (forwardedPort.IsStarted)
                    {
                        forwardedPort.Stop();
                    }
                }
                catch (Exception exception) when (exception is SshException || exception is ObjectDisposedException)
                {
                }
            }

            try
            {
                stream?.Dispose();
                connection?.Disconnect();
            }
            catch (Exception exception) when (exception is SshException || exception is SocketException || exception is ObjectDisposedException)
            {
            }

            connection?.Dispose();
        }

        private List<AuthenticationMethod> GetAuthenticationMethods()
        {
            var methods = new List<AuthenticationMethod>();
            string user = this.UserName ?? string.Empty;

            if (!string.IsNullOrEmpty(this.KeyData))
            {
                methods.Add(new PrivateKeyAuthenticationMethod(user, this.ReadKey()));
            }
            else if (this.Password == null)
            {
                this.Password = this.AskPassword();
            }

            string password = this.Password?.Reveal();
            if (password != null)
            {
                methods.Add(new PasswordAuthenticationMethod(user, password));
            }

            if (password != null || methods.Count == 0)
            {
                var interactive = new KeyboardInteractiveAuthenticationMethod(user);
                interactive.AuthenticationPrompt += (sender, args) => this.Answer(args, password);
                methods.Add(interactive);
            }

            return methods;
        }

        /// <summary>
        /// Answers the server's keyboard-interactive questions: through SshInteractive, else a password question with the password.
        /// </summary>
        private void Answer(AuthenticationPromptEventArgs args, string password)
        {
            var interactive = new SshInteractive();
            foreach (AuthenticationPrompt prompt in args.Prompts)
            {
                interactive.Prompts.Add(new SshInteractivePrompt { Text = prompt.Request });
            }

            bool onlyPassword = password != null && interactive.Prompts.All(prompt => prompt.Text.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0);
            if (!onlyPassword && this.SshInteractive != null)
            {
                this.SshInteractive(this, interactive);
            }
            else
            {
                interactive.Prompts.ForEach(prompt => prompt.Response = password);
            }

            int i = 0;
            foreach (AuthenticationPrompt prompt in args.Prompts)
            {
                prompt.Response = interactive.Prompts[i++].Response ?? string.Empty;
            }
        }

        /// <summary>
        /// Tells the server the new size of the terminal, so that the shell's programs fill it.
        /// </summary>
        private void OnResized()
        {
            try
            {
                this.shell?.ChangeWindowSize((uint)this.TerminalControl.Columns, (uint)this.TerminalControl.Rows, 0, 0);
            }
            catch (Exception exception) when (exception is SshException || exception is ObjectDisposedException || exception is InvalidOperationException)
            {
                this.WriteLog(LogType.Failure, exception.Message);
            }
        }

        private void OnClosed(string reason)
        {
            if (this.client == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(reason))
            {
                this.WriteLog(LogType.Failure, reason);
                this.TerminalControl.Write("\r\n" + reason + "\r\n");
            }

            this.Close();
            this.DisconnectionReason = CompletionCode.Success;
            this.RaiseDisconnected();
        }

        /// <summary>
        /// Trusts the server's key when it is known, else when the user accepts it.
        /// </summary>
        private void OnHostKeyReceived(object sender, HostKeyEventArgs args)
        {
            int port = this.HostPort;
            SshIsServerKnownResponse known = this.SshIsServerKnown?.Invoke(this, this.Host, port, Convert.ToBase64String(args.HostKey)) ?? SshIsServerKnownResponse.Unknown;

            if (known == SshIsServerKnownResponse.Ok)
            {
                args.CanTrust = true;
                return;
            }

            SshServerAuthenticationCode code = known == SshIsServerKnownResponse.Warning_KeyMismatch ? SshServerAuthenticationCode.KeyMismatch : SshServerAuthenticationCode.ServerUnknown;
            SshServerAuthenticationResponse response = this.SshServerAuthentication?.Invoke(this, code, args.HostKeyName + " " + args.FingerPrintSHA256) ?? SshServerAuthenticationResponse.AllowOnce;
            args.CanTrust = response != SshServerAuthenticationResponse.Cancel;
        }

        private PrivateKeyFile ReadKey()
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(this.KeyData)))
            {
                try
                {
                    return this.KeyPassphrase == null ? new PrivateKeyFile(stream) : new PrivateKeyFile(stream, this.KeyPassphrase.Reveal());
                }
                catch (SshPassPhraseNullOrEmptyException)
                {
                    this.KeyPassphrase = this.NeedKeyPassword?.Invoke(this);
                    if (this.KeyPassphrase == null)
                    {
                        throw;
                    }

                    stream.Position = 0;
                    return new PrivateKeyFile(stream, this.KeyPassphrase.Reveal());
                }
            }
        }

        /// <summary>
        /// Shows what the shell sent, keeping the bytes of a character split between two reads together.
        /// </summary>
        private void Show(Decoder decoder, byte[] data)
        {
            var chars = new char[decoder.GetCharCount(data, 0, data.Length)];
            int count = decoder.GetChars(data, 0, data.Length, chars, 0);
            this.TerminalControl.Write(new string(chars, 0, count));
        }
        #endregion
    }
}
