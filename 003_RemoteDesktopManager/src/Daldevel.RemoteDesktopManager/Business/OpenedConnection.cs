using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry whose session is open.
    /// </summary>
    public class OpenedConnection
    {
        #region Constructors
        public OpenedConnection()
        {
        }

        public OpenedConnection(Connection connection)
        {
            this.Connection = connection;
        }
        #endregion

        #region Properties
        public Connection Connection { get; }

        public Guid ConnectionID => this.Connection?.ID ?? Guid.Empty;
        #endregion
    }
}
