// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: an SSH terminal session.
// The protocol engine is a plain stand-in: it connects to the host's port, shows the identification line that the
// SSH server sends and keeps the connection until it is closed; it opens no shell and sends no input.
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Daldevel.Protocols
{
    public class SshTerminal : NetworkTerminal
    {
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
        /// The private key that the session signs in with.
        /// </summary>
        public string KeyData { get; set; }

        protected override int DefaultPort => 22;
        #endregion

        #region Methods
        protected override void Receive(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string identification = reader.ReadLine();

            if (identification != null)
            {
                this.TerminalControl.Write("Server: " + identification + "\r\n");
            }

            var buffer = new char[256];

            while (reader.Read(buffer, 0, buffer.Length) > 0)
            {
            }
        }
        #endregion
    }
}
