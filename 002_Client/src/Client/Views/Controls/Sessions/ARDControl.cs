using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// An Apple Remote Desktop session (stand-in engine: see <see cref="TcpSessionControl"/>), on the port of its page (the screen sharing port by default).
    /// </summary>
    public class ARDControl : TcpSessionControl
    {
        #region Constants
        private const int DEFAULT_PORT = 5900;
        #endregion

        #region Methods
        protected override int GetPort(Connection connection)
        {
            int port = connection?.VNC?.Port ?? 0;
            return port > 0 ? port : DEFAULT_PORT;
        }
        #endregion
    }
}
