using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when a data source can't be used any more (e.g. it can't go offline): the data source is to be disconnected.
    /// </summary>
    public class DisconnectConnectionException : Exception
    {
        #region Constructors
        public DisconnectConnectionException(string message, BaseConnectionDataSource dataSource, bool canGoOffline)
            : base(message)
        {
            this.DataSource = dataSource;
            this.CanGoOffline = canGoOffline;
        }
        #endregion

        #region Properties
        public bool CanGoOffline { get; private set; }

        public BaseConnectionDataSource DataSource { get; private set; }
        #endregion
    }
}
