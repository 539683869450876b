using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in an XML file on Amazon S3.
    /// </summary>
    [Serializable]
    public class S3ConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManager;
    }
}
