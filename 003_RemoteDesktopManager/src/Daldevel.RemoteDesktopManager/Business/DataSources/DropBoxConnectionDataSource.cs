using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in an XML file on Dropbox.
    /// </summary>
    [Serializable]
    public class DropBoxConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManager;
    }
}
