using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in a personal Daldevel Hub.
    /// </summary>
    [Serializable]
    public class HubPersonalConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.Hub;
    }
}
