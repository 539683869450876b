using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a data source's session keeps while it is open.
    /// </summary>
    [Serializable]
    public class DataSourceSessionState
    {
        public string DataSourceID { get; set; }
    }
}
