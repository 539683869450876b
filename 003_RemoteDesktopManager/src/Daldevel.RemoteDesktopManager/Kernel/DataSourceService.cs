using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The data sources of the options, and the one that is open. The first is the local data source,
    /// an SQLite file under the configuration folder, created on first use.
    /// </summary>
    public static class DataSourceService
    {
        #region Members
        private static readonly List<BaseConnectionDataSource> dataSources = new List<BaseConnectionDataSource>();
        private static readonly List<DataSourceSessionState> sessionStates = new List<DataSourceSessionState>();
        private static BaseConnectionDataSource dataSource;
        private static DataSourceUserSettings userSettings;
        #endregion

        #region Properties
        public static bool AllowDataSourceSettingsHistory => false;

        public static DataSourceSessionState CurrentSessionState => sessionStates.FirstOrDefault(s => s.DataSourceID == DataSource?.ID.ToString());

        public static BaseConnectionDataSource DataSource
        {
            get => dataSource ?? (dataSource = GetDefaultDataSource());
            set => dataSource = value;
        }

        public static BaseConnectionDataSource[] DataSources
        {
            get
            {
                if (dataSources.Count == 0)
                {
                    dataSources.Add(new SQLiteConnectionDataSource { Name = UIResources.gbLocalDataSource, Database = Path.Combine(FileService.ApplicationDirectory, "Connections.db") });
                }

                return dataSources.ToArray();
            }
        }

        public static string DBID => DataSource?.ID.ToString();

        public static bool IsAdvancedDataSource => DataSource?.IsAdvancedDataSource ?? false;

        public static bool IsHub => DataSource?.DataSourceType == DataSourceType.Hub;

        public static bool IsReadOnly => DataSource?.IsReadOnly ?? true;

        public static bool IsReady => DataSource?.IsLogged ?? false;

        public static bool IsReadyOrOffline => IsReady;

        public static DataSourceUserSettings UserSettings
        {
            get => userSettings ?? (userSettings = LoadUserSettings());
            private set => userSettings = value;
        }

        private static string UserSettingsFileName => Path.Combine(FileService.CurrentDataSourceDirectory, "UserSettings.xml");
        #endregion

        #region Methods
        public static void AddSessionState(DataSourceSessionState state)
        {
            RemoveSessionState(state.DataSourceID);
            sessionStates.Add(state);
        }

        public static DataSourceSettings CreateNewDataSourceSettings()
        {
            return new DataSourceSettings();
        }

        public static BaseConnectionDataSource FindDataSource(Guid id)
        {
            return DataSources.FirstOrDefault(d => d.ID == id);
        }

        public static BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID)
        {
            return Guid.TryParse(dataSourceID, out var id) ? FindDataSource(id) : null;
        }

        public static string FindDataSourceIDByDBID(string dbid)
        {
            return FindDataSourceByDataSourceID(dbid)?.ID.ToString();
        }

        public static DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId)
        {
            return null;
        }

        public static bool IsDataSourceOnline(BaseConnectionDataSource dataSource)
        {
            return dataSource != null && dataSource.PingOnline();
        }

        public static BaseConnectionDataSource GetCurrentDataSource()
        {
            return DataSource;
        }

        public static BaseConnectionDataSource GetDefaultDataSource()
        {
            return DataSources.FirstOrDefault();
        }

        public static string ProcessDataSourceSettingSerial()
        {
            return null;
        }

        public static void RemoveSessionState(string dataSourceId)
        {
            sessionStates.RemoveAll(s => s.DataSourceID == dataSourceId);
        }

        public static void SaveDataSourceSettings(BaseConnectionDataSource dataSource, DataSourceSettings newDataSourceSettings)
        {
            dataSource.SaveDataSourceSettings(newDataSourceSettings);
        }

        public static void SaveUserSettings()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DataSourceUserSettings));
            using (var stream = File.Create(UserSettingsFileName))
            {
                serializer.Serialize(stream, UserSettings);
            }
        }

        private static DataSourceUserSettings LoadUserSettings()
        {
            var fileName = UserSettingsFileName;
            if (!File.Exists(fileName))
            {
                return new DataSourceUserSettings();
            }

            using (var stream = File.OpenRead(fileName))
            {
                return (DataSourceUserSettings)new System.Xml.Serialization.XmlSerializer(typeof(DataSourceUserSettings)).Deserialize(stream);
            }
        }
        #endregion
    }
}
