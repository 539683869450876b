using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in a local XML file.
    /// </summary>
    [Serializable]
    public class XmlConnectionDataSource : Data.BaseXmlConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManager;
    }
}
