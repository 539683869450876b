using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in an XML file on an FTP server.
    /// </summary>
    [Serializable]
    public class FtpConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManager;
    }
}
