using System;

namespace Daldevel.RemoteDesktopManager.Online.SDK
{
    /// <summary>
    /// One backup of the entries of a data source.
    /// </summary>
    public class RDMOBackupHistory
    {
        public DateTime CreationDate { get; set; }

        public string DataSourceName { get; set; }

        public int EntryCount { get; set; }

        public string FileName { get; set; }

        public string Name { get; set; }
    }
}
