/*
 * Keeps the configured connection data sources in two forms: a live SortableBindingList for the
 * UI, and a cached array that XML serialization reads and writes through DataSources. The
 * DataSources setter first calls DataSourceListClear, which logs off remote sources and clears
 * PrivateConnectionManager. It then loads and sorts the new items and rebuilds the cache.
 * AddDataSource and RemoveDataSource also rebuild the cache after each change. The getter returns
 * the cache whenever it is non-null, so items added straight to DataSourceList show up in
 * DataSources only after one of these methods rebuilds it. InitializeOptionsSensitive seeds a
 * local SQLite source when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Microsoft.Win32;
using Daldevel.RemoteDesktopManager.Properties;
namespace Daldevel.RemoteDesktopManager.Business.Options
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("RemoteDesktopManager.Core.XmlSerializers")]
    public class OptionSensitive
    {
        /// <summary>
        /// Marked XmlIgnore, so it is never written to or read from the XML and always starts as
        /// false after deserialization.
        /// </summary>
        [XmlIgnore()]
        public bool IsLoaded = false;

        
        /// <summary>
        /// XmlSerializer can only write and read the derived types listed here, so a data source
        /// subclass missing from this list cannot be serialized inside DataSources.
        /// </summary>
        [XmlArrayItem(typeof(DaldevelOnlineDriveConnectionDataSource))]
        [XmlArrayItem(typeof(DropBoxConnectionDataSource))]
        [XmlArrayItem(typeof(FtpConnectionDataSource))]
        [XmlArrayItem(typeof(GoogleDriveConnectionDataSource))]
        [XmlArrayItem(typeof(MariaDBConnectionDataSource))]
        [XmlArrayItem(typeof(MySQLConnectionDataSource))]
        [XmlArrayItem(typeof(RDMOConnectionDataSource))]
        [XmlArrayItem(typeof(RDMSConnectionDataSource))]
        [XmlArrayItem(typeof(S3ConnectionDataSource))]
        [XmlArrayItem(typeof(SFTPConnectionDataSource))]
        [XmlArrayItem(typeof(SQLServerConnectionDataSource))]
        [XmlArrayItem(typeof(SQLiteConnectionDataSource))]
        [XmlArrayItem(typeof(WebConnectionDataSource))]
        [XmlArrayItem(typeof(WebDavConnectionDataSource))]
        [XmlArrayItem(typeof(XmlConnectionDataSource))]
        [XmlArrayItem(typeof(HubConnectionDataSource))]
        [XmlArrayItem(typeof(HubPersonalConnectionDataSource))]
        [XmlArrayItem(typeof(WaykConnectionDataSource))]
        public BaseConnectionDataSource[] DataSources
        {
            get 
            {
                // A non-null cache is returned as is; otherwise the getter builds a fresh snapshot
                // of the live list.
                if (this.dataSourceArray != null)
                {
                    return this.dataSourceArray;
                }
                return this.dataSourceList.ToArray();
            }
            set
            {
                // The new set is loaded only after the old sources are logged off and the list is
                // emptied. A null value throws in the loop below, after that clearing has already
                // happened.
                DataSourceListClear();

                foreach (var ds in value)
                {
                    this.dataSourceList.Add(ds);
                }
                //Alphabetical order
                this.dataSourceList.Sort(delegate (BaseConnectionDataSource aDataSourceA, BaseConnectionDataSource aDataSourceB) { return String.CompareOrdinal(aDataSourceA.Name, aDataSourceB.Name); });

                // The cache is taken after the ordinal sort, so the serialized order follows it.
                // Ordinal comparison puts "Zeta" before "alpha" because uppercase code points come
                // first.
                this.dataSourceArray = this.dataSourceList.ToArray();
            }
        }

        /// <summary>
        /// The same instance lives for the object's whole life and is only cleared, never replaced,
        /// so bindings to DataSourceList keep seeing it.
        /// </summary>
        [XmlIgnore()]
        readonly SortableBindingList<BaseConnectionDataSource> dataSourceList = new SortableBindingList<BaseConnectionDataSource>();

        [XmlIgnore()]
        public SortableBindingList<BaseConnectionDataSource> DataSourceList
        {
            get
            {
                return this.dataSourceList;
            }
        }

        [DefaultValue(null)]
        public LucidDeviceKey DeviceKey { get; set; }

        public void InitializeOptionsSensitive()
        {   
            // Runs only when no source has been loaded. The seeded SQLite database is
            // Connections.db in the local application directory, named from the UI resources.
            if (this.DataSourceList.Count == 0)
            {
                //Add local data source on first startup
                AddDataSource(new SQLiteConnectionDataSource() { Database = Path.Combine(FileManager.LocalApplicationDirectory, "Connections.db"), Name = UIResources.gbLocalDataSource });
            }
        }

        /// <summary>
        /// Add a data source to the list and update the array object.
        /// </summary>
        /// <param name="dataSource"></param>
        public void AddDataSource(BaseConnectionDataSource dataSource)
        {
            // With the cache null during the Add, any read of DataSources in that window sees the
            // live list through ToArray instead of the old array.
            this.dataSourceArray = null;
            this.DataSourceList.Add(dataSource);

            this.dataSourceArray = this.dataSourceList.ToArray();
        }

        /// <summary>
        /// Remove a data source from the list and update the array object.
        /// </summary>
        /// <param name="dataSource"></param>
        public void RemoveDataSource(BaseConnectionDataSource dataSource)
        {
            // Removing an item that is not in the list leaves the list unchanged, but the cache is
            // still rebuilt.
            this.dataSourceArray = null;
            this.DataSourceList.Remove(dataSource);

            this.dataSourceArray = this.dataSourceList.ToArray();
        }

        /// <summary>
        /// Clear all data sources
        /// </summary>
        public void DataSourceListClear()
        {
            //Logout remote sessions
            foreach (var remoteSessionDS in this.dataSourceList.Where(d => d.DataSourceType == DataSourceType.Remote))
            {
                // A failing Logoff is swallowed so that one remote source cannot stop the rest
                // from being logged off and the list from being cleared.
                try
                {
                    remoteSessionDS.Logoff(true);
                }
                catch (Exception) { }
            }

            this.dataSourceList.Clear();

            // Nulling the cache makes DataSources reflect the now-empty list.
            this.dataSourceArray = null;

            PrivateConnectionManager.ClearDataSources();
        }

        /// <summary>
        /// Null means DataSources builds its array from the live list on each read.
        /// </summary>
        [XmlIgnore()]
        BaseConnectionDataSource[] dataSourceArray;
    }
}
