using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in a Microsoft SQL Server database.
    /// </summary>
    [Serializable]
    public class SQLServerConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.MicrosoftSQLServer;
    }
}
