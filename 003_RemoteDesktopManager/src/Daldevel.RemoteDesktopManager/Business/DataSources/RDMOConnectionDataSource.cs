using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in Remote Desktop Manager Online.
    /// </summary>
    [Serializable]
    public class RDMOConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManagerOnline;
    }
}
