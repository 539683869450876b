using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// An Apple Remote Desktop session (stand-in engine: see <see cref="TcpSessionControl"/>), on the screen sharing port.
    /// </summary>
    public class ARDControl : TcpSessionControl
    {
        #region Constants
        private const int DEFAULT_PORT = 5900;
        #endregion

        #region Methods
        protected override int GetPort(Connection connection)
        {
            return DEFAULT_PORT;
        }
        #endregion
    }
}
