/*
 * Gives the application layer one static entry point for data source state, settings, lookups and
 * credential resolution, and forwards every member straight to DataSourceService without logic of
 * its own. The properties hold no copy: each read asks the service again, so a value can change
 * between two reads if the current data source changes. Most callers read state here (DataSource,
 * IsReady, IsReadOnly) and then act through the methods, all of which work on the same service
 * state.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DataSourceManager
    {
        /// <summary>
        /// Each property is a pass-through getter with no backing field, so nothing here is cached
        /// or initialized and the value always comes from DataSourceService at the moment of the
        /// read.
        /// </summary>
        internal static bool AllowDataSourceSettingsHistory => DataSourceService.AllowDataSourceSettingsHistory;
        internal static DataSourceSessionState CurrentSessionState => DataSourceService.CurrentSessionState;
        internal static BaseConnectionDataSource DataSource => DataSourceService.DataSource;
        internal static BaseConnectionDataSource[] DataSources => DataSourceService.DataSources;
        internal static string DBID => DataSourceService.DBID;
        internal static bool IsAdvancedDataSource => DataSourceService.IsAdvancedDataSource;
        internal static bool IsHub => DataSourceService.IsHub;
        internal static bool IsReadOnly => DataSourceService.IsReadOnly;
        internal static bool IsReady => DataSourceService.IsReady;
        internal static bool IsReadyOrOffline => DataSourceService.IsReadyOrOffline;
        internal static DataSourceUserSettings UserSettings => DataSourceService.UserSettings;

        /// <summary>
        /// Session state is stored by the service; RemoveSessionState takes a data source ID rather
        /// than the state object, so the two calls are not symmetric.
        /// </summary>
        internal static void AddSessionState(DataSourceSessionState state)
        {
            DataSourceService.AddSessionState(state);
        }

        internal static DataSourceSettings CreateNewDataSourceSettings()
        {
            return DataSourceService.CreateNewDataSourceSettings();
        }

        /// <summary>
        /// This overload and FindDataSourceByDataSourceID call the same service method, so they
        /// always give the same result for the same string; the Guid overload uses a different
        /// lookup.
        /// </summary>
        internal static BaseConnectionDataSource FindDataSource(string dataSourceID)
        {
            return DataSourceService.FindDataSourceByDataSourceID(dataSourceID);
        }

        internal static BaseConnectionDataSource FindDataSource(Guid id)
        {
            return DataSourceService.FindDataSource(id);
        }

        internal static BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID)
        {
            return DataSourceService.FindDataSourceByDataSourceID(dataSourceID);
        }

        /// <summary>
        /// Maps a DBID to a data source ID string, which can then be passed to
        /// FindDataSourceByDataSourceID to get the data source itself.
        /// </summary>
        internal static string FindDataSourceIDByDBID(string dbid)
        {
            return DataSourceService.FindDataSourceIDByDBID(dbid);
        }

        internal static DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId)
        {
            return DataSourceService.FindPowerShellCredentials(dataSourceId);
        }

        internal static BaseConnectionDataSource GetCurrentDataSource()
        {
            return DataSourceService.GetCurrentDataSource();
        }

        internal static BaseConnectionDataSource GetDefaultDataSource()
        {
            return DataSourceService.GetDefaultDataSource();
        }

        internal static string ProcessDataSourceSettingSerial()
        {
            return DataSourceService.ProcessDataSourceSettingSerial();
        }

        internal static void RemoveSessionState(string dataSourceId)
        {
            DataSourceService.RemoveSessionState(dataSourceId);
        }

        internal static void SaveUserSettings()
        {
            DataSourceService.SaveUserSettings();
        }

        /// <summary>
        /// The data source and its new settings are passed together; this class keeps no copy of
        /// either.
        /// </summary>
        internal static void SaveDataSourceSettings(BaseConnectionDataSource dataSource, DataSourceSettings newDataSourceSettings)
        {
            DataSourceService.SaveDataSourceSettings(dataSource, newDataSourceSettings);
        }

        /// <summary>
        /// Both the getter and the setter go straight to the service flag, so a value set here is
        /// seen by every reader of either class.
        /// </summary>
        internal static bool DisableDataSourceChanged { get => DataSourceService.DisableDataSourceChanged; set => DataSourceService.DisableDataSourceChanged = value; }

        /// <summary>
        /// The Resolve members differ in scope: the string overloads return a resolved value, while
        /// the Connection overloads return void and so work on the connection passed in.
        /// </summary>
        internal static string ResolvePassword(string value) => DataSourceService.ResolvePassword(value);

        internal static void ResolvePasswords(Connection connection) => DataSourceService.ResolvePasswords(connection);

        /// <summary>
        /// Same as the Connection overload, with an attachment also passed so it is resolved in the
        /// context of that connection.
        /// </summary>
        internal static void ResolvePasswords(Connection connection, AttachmentItem attachment) => DataSourceService.ResolvePasswords(connection, attachment);

        internal static string ResolveSensitiveOrPassword(string value) => DataSourceService.ResolveSensitiveOrPassword(value);

        /// <summary>
        /// The Connection argument gives the service a connection context for the value; the
        /// single-argument overload resolves the string on its own.
        /// </summary>
        internal static string ResolveSensitiveOrPassword(Connection connection, string value) => DataSourceService.ResolveSensitiveOrPassword(connection, value);

        internal static void ResolveSensitives(Connection connection) => DataSourceService.ResolveSensitives(connection);

        internal static bool IsWebUISupported(SecurityManagementOpenMode mode) => DataSourceService.IsWebUISupported(mode);

        /// <summary>
        /// Takes the data source as an argument, so it can be asked about any data source and not
        /// only the current one.
        /// </summary>
        internal static bool CanSaveDataSourcePassword(BaseConnectionDataSource dataSource) => DataSourceService.CanSaveDataSourcePassword(dataSource);

        internal static bool IsForbiddenPassword(Connection connection) => DataSourceService.IsForbiddenPassword(connection);
    }
}
