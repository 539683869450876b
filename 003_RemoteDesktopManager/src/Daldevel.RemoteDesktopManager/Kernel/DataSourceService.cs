using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The data sources of the options, and the one that is open. The first is the local data source,
    /// an SQLite file under the configuration folder, created on first use.
    /// </summary>
    public static class DataSourceService
    {
        #region Members
        private static readonly List<DataSourceSessionState> sessionStates = new List<DataSourceSessionState>();
        private static BaseConnectionDataSource dataSource;
        private static DataSourceUserSettings userSettings;
        #endregion

        #region Events
        /// <summary>
        /// Raised when another data source becomes the current one, unless DisableDataSourceChanged is set.
        /// </summary>
        public static event EventHandler DataSourceChanged;
        #endregion

        #region Properties
        public static bool AllowDataSourceSettingsHistory => false;

        public static DataSourceSessionState CurrentSessionState => sessionStates.FirstOrDefault(s => s.DataSourceID == DataSource?.ID.ToString());

        /// <summary>
        /// The open data source. Once the list of the options is replaced (the data sources window), the one of the list with
        /// the same ID takes its place; setting another one remembers it for the next start and raises DataSourceChanged.
        /// </summary>
        public static BaseConnectionDataSource DataSource
        {
            get
            {
                if (dataSource != null && !OptionService.OptionSensitive.DataSourceList.Contains(dataSource))
                {
                    dataSource = FindDataSource(dataSource.ID) ?? dataSource;
                }

                return dataSource ?? (dataSource = GetDefaultDataSource());
            }
            set
            {
                dataSource = value;
                if (value == null)
                {
                    return;
                }

                OptionService.OptionExtension.LastDataSourceID = value.ID.ToString();
                if (!DisableDataSourceChanged)
                {
                    DataSourceChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The data sources of the sensitive options; the local data source is put there when there is none, as on first start.
        /// </summary>
        public static BaseConnectionDataSource[] DataSources
        {
            get
            {
                var options = OptionService.OptionSensitive;
                if (options.DataSources.Length == 0)
                {
                    options.InitializeOptionsSensitive();
                }

                return options.DataSources;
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

        /// <summary>
        /// The data source open at the last run, else the first of the options.
        /// </summary>
        public static BaseConnectionDataSource GetDefaultDataSource()
        {
            return FindDataSourceByDataSourceID(OptionService.OptionExtension.LastDataSourceID) ?? DataSources.FirstOrDefault();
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

        /// <summary>
        /// While set, a change of the current data source doesn't reload the main window.
        /// </summary>
        public static bool DisableDataSourceChanged { get; set; }

        /// <summary>
        /// Secrets kept apart from the entries, by key: an entry's field may hold the key of its value instead of the value.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> AccountStore { get; } = new System.Collections.Generic.Dictionary<string, string>();

        public static string ResolvePassword(string value)
        {
            return !string.IsNullOrEmpty(value) && AccountStore.TryGetValue(value, out string secret) ? secret : value;
        }

        public static void ResolvePasswords(Connection connection, AttachmentItem attachment)
        {
            ResolvePasswords(connection);
            if (attachment != null)
            {
                DataSource?.ResolvePasswords(connection, attachment);
                attachment.Password = ResolvePassword(attachment.Password);
            }
        }

        public static void ResolvePasswords(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // A data source that keeps the passwords encrypted apart (the Hub) decrypts them first.
            DataSource?.ResolvePasswords(connection);
            connection.Password = ResolvePassword(connection.Password);
            connection.DataEntry.Password = ResolvePassword(connection.DataEntry.Password);
            connection.DataEntry.WebPassword = ResolvePassword(connection.DataEntry.WebPassword);
        }

        public static string ResolveSensitiveOrPassword(string value)
        {
            return ResolvePassword(value);
        }

        public static string ResolveSensitiveOrPassword(Connection connection, string value)
        {
            return ResolvePassword(value);
        }

        /// <summary>
        /// Puts back the values of the entry's secret fields that are kept apart.
        /// </summary>
        public static void ResolveSensitives(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            DataSource?.ResolveSensitives(connection);
            var dataEntry = connection.DataEntry;
            dataEntry.EmailIMAPPassword = ResolvePassword(dataEntry.EmailIMAPPassword);
            dataEntry.EmailPOP3Password = ResolvePassword(dataEntry.EmailPOP3Password);
            dataEntry.EmailSMTPPassword = ResolvePassword(dataEntry.EmailSMTPPassword);
            dataEntry.SoftwareSerial = ResolvePassword(dataEntry.SoftwareSerial);
            dataEntry.WifiBaseStationPassword = ResolvePassword(dataEntry.WifiBaseStationPassword);
            dataEntry.WifiWirelessNetworkPassword = ResolvePassword(dataEntry.WifiWirelessNetworkPassword);
            dataEntry.BankPin = ResolvePassword(dataEntry.BankPin);
        }

        /// <summary>
        /// Whether the current data source manages this part of its security in its web interface rather than in the application.
        /// </summary>
        public static bool IsWebUISupported(SecurityManagementOpenMode mode)
        {
            return DataSource?.Security?.IsWebUISupported(mode) ?? false;
        }

        /// <summary>
        /// Whether the entry's password is one of the forbidden passwords of the open data source's settings.
        /// </summary>
        public static bool IsForbiddenPassword(Connection connection)
        {
            string password = connection == null ? null : ConnectionService.CredentialsOf(connection).Password;
            DataSourceSettings settings = DataSource?.Engine.DataSourceSettings;
            if (string.IsNullOrEmpty(password) || settings?.ForbiddenPasswords == null)
            {
                return false;
            }

            var comparison = settings.ForbiddenPasswordsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return settings.ForbiddenPasswords.Any(forbidden => string.Equals(forbidden, password, comparison));
        }

        /// <summary>
        /// Whether the password of the data source may be kept in its configuration: not where the policy forbids it.
        /// </summary>
        public static bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource)
        {
            return dataSource != null && !PolicyService.Policy.DisableSaveDataSourcePassword;
        }
    }
}
