using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// A VNC session (stand-in engine: see <see cref="TcpSessionControl"/>).
    /// </summary>
    public class VNCControl : TcpSessionControl
    {
        #region Constants
        private const int DEFAULT_PORT = 5900;
        #endregion

        #region Methods
        /// <summary>
        /// Sends Ctrl+Alt+Del to the remote host; the stand-in engine sends no input.
        /// </summary>
        public void SendCtrlAltDel()
        {
        }

        protected override int GetPort(Connection connection)
        {
            int port = connection?.VNC?.Port ?? 0;
            return port > 0 ? port : DEFAULT_PORT;
        }
        #endregion
    }
}
