using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept in a file on the maker's online drive.
    /// </summary>
    [Serializable]
    public class DaldevelOnlineDriveConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RemoteDesktopManagerOnline;

        /// <summary>
        /// The local copy of the data source's file.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FullFileName => System.IO.Path.Combine(Kernel.FileService.GetDataSourceDirectory(this), this.ID + ".rdm");

        [System.Xml.Serialization.XmlIgnore]
        public System.DateTime? FileDateTime { get; set; }

        public void ResetFileDateTime()
        {
            this.FileDateTime = null;
        }
    }
}
