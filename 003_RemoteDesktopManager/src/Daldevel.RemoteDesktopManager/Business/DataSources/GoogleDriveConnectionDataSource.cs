using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in an XML file on Google Drive.
    /// </summary>
    [Serializable]
    public class GoogleDriveConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManager;
    }
}
