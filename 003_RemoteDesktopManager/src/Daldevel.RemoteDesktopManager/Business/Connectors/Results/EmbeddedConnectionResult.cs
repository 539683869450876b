using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// An entry opened inside the main window: what was opened, of which kind and how.
    /// </summary>
    public class EmbeddedConnectionResult : ConnectionResult
    {
        #region Constructors
        public EmbeddedConnectionResult()
        {
        }

        public EmbeddedConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode mode)
        {
            this.ConnectionType = connectionType;
            this.Connection = connection;
            this.Mode = mode;
        }
        #endregion

        #region Properties
        public Connection Connection { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public OpenConnectionMode Mode { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Ends the session: the entry is no longer among the opened ones.
        /// </summary>
        public void Close()
        {
            ConnectionService.CloseConnection(this.Connection);
        }
        #endregion
    }
}
