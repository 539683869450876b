using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry recently used, with when it was used.
    /// </summary>
    public class MRUConnection
    {
        public MRUConnection(Connection connection)
        {
            this.Connection = connection;
        }

        public Connection Connection { get; private set; }

        public DateTime Date { get; set; }
    }
}
