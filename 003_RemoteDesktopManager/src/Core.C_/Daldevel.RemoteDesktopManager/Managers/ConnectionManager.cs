/*
 * Gives the rest of the namespace one static entry point for connection work: reading the loaded
 * connections and data source; creating, saving, deleting, opening, closing and preparing entries;
 * and extracting their credentials. Every member forwards to ConnectionService, so the data
 * source, readiness flag and cache are the ones ConnectionService holds, and each caller sees the
 * changes made by others. The wrapper adds no locking or validation of its own; only a few
 * overloads reshape arguments before forwarding.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class ConnectionManager
    {
        #region Connections

        /// <summary>
        /// Evaluated on each access rather than cached here, so it reflects whatever
        /// ConnectionService holds at the time of the read.
        /// </summary>
        internal static Connection[] Connections
            => ConnectionService.Connections;

        /// <summary>
        /// Both accessors forward, so assigning here changes the data source that every other
        /// ConnectionService caller sees.
        /// </summary>
        internal static BaseConnectionDataSource DataSource
        {
            get => ConnectionService.DataSource;
            set => ConnectionService.DataSource = value;
        }

        internal static string DataSourceID => ConnectionService.DataSourceID;

        internal static bool IsExcludedType(BaseConnectionTypeDescriptor descriptor) => ConnectionService.IsExcludedType(descriptor);

        internal static DataSourceSettings DataSourceSettings { get => ConnectionService.DataSourceSettings; }

        /// <summary>
        /// Writable readiness flag shared through ConnectionService; IsReadyOrOffline below is a
        /// separate, read-only property.
        /// </summary>
        internal static bool IsReady
        {
            get => ConnectionService.IsReady;
            set => ConnectionService.IsReady = value;
        }

        internal static bool IsReadyOrOffline =>
            ConnectionService.IsReadyOrOffline;

        /// <summary>
        /// The flags pass through in order; forceSharedConnection and
        /// skipPrivateVaultDataSourceCheck are sent as false when omitted.
        /// </summary>
        internal static void AddConnection(BaseConnectionDataSource dataSource, Connection connection,
            bool isSharedTemplate, bool forceSharedConnection = false,
            bool skipPrivateVaultDataSourceCheck = false)
        {
            ConnectionService.AddConnection(dataSource, connection, isSharedTemplate, forceSharedConnection,
                skipPrivateVaultDataSourceCheck);
        }

        internal static bool CanCloseConnection(Connection connection) => ConnectionService.CanCloseConnection(connection);

        internal static void UpdateDocument(Connection connection, string fileName) => ConnectionService.UpdateDocument(connection, fileName);

        internal static bool CanFocusConnection(Connection connection) => ConnectionService.CanFocusConnection(connection);

        internal static bool CanFocusConnection(Connection[] connections, bool any) => ConnectionService.CanFocusConnection(connections, any);

        /// <summary>
        /// idMapping is assigned by ConnectionService through the out parameter and handed straight
        /// back to the caller.
        /// </summary>
        internal static Connection[] ChangeConnectionsIDs(Connection[] connections,
            out Dictionary<string, string> idMapping)
        {
            return ConnectionService.ChangeConnectionsIDs(connections, out idMapping);
        }

        internal static Connection CreateConnectionByTypeName(string connectionTypeName, string subType)
        {
            return ConnectionService.CreateConnectionByTypeName(connectionTypeName, subType);
        }

        /// <summary>
        /// Omitting connectionType creates a Web entry, the same default used by
        /// CreateConnectionInstance below.
        /// </summary>
        internal static Connection CreateConnectionDynamicInstance(ConnectionType connectionType = ConnectionType.Web,
            bool useDefaultSettings = false)
            => ConnectionService.CreateConnectionDynamicInstance(connectionType, useDefaultSettings);

        internal static Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.Web,
            bool useDefaultSettings = false)
            => ConnectionService.CreateConnectionInstance(connectionType, useDefaultSettings);

        internal static Connection CreateGroupConnection(string currentGroup)
            => ConnectionService.CreateGroupConnection(currentGroup);

        internal static Connection CreateVirtualGroupConnection(string currentGroup)
            => ConnectionService.CreateVirtualGroupConnection(currentGroup);

        internal static bool DeleteConnection(BaseConnectionDataSource connectionDataSource,
            Connection connection)
        {
            return ConnectionService.DeleteConnection(connectionDataSource, connection);
        }

        /// <summary>
        /// Same as the two-argument overload, except that a ConnectionDataSourceDestination is also
        /// passed on.
        /// </summary>
        internal static bool DeleteConnection(BaseConnectionDataSource connectionDataSource, Connection connection, ConnectionDataSourceDestination destination) => ConnectionService.DeleteConnection(connectionDataSource, connection, destination);

        /// <summary>
        /// mergeToOffline is sent as true unless the caller passes false.
        /// </summary>
        internal static void DoMergeConnections(ConnectionEngine engine, Connection[] connectionList,
            bool mergeToOffline = true)
        {
            ConnectionService.DoMergeConnections(engine, connectionList, mergeToOffline);
        }

        /// <summary>
        /// applyCredentials and resolve pass through as given; the Extract* methods below take only
        /// applyCredentials.
        /// </summary>
        internal static CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials,
            bool resolve)
        {
            return ConnectionService.ExtractCredentials(connection, applyCredentials, resolve);
        }

        internal static string ExtractDomain(Connection connection, bool applyCredentials)
        {
            return ConnectionService.ExtractDomain(connection, applyCredentials);
        }

        internal static string ExtractHostName(Connection connection, bool applyCredentials)
        {
            return ConnectionService.ExtractHostName(connection, applyCredentials);
        }

        internal static string ExtractPassword(Connection connection, bool applyCredentials)
        {
            return ConnectionService.ExtractPassword(connection, applyCredentials);
        }

        internal static string ExtractUserName(Connection connection, bool applyCredentials)
        {
            return ConnectionService.ExtractUserName(connection, applyCredentials);
        }

        internal static void FocusConnection(Connection connection) => ConnectionService.FocusConnection(connection);

        /// <summary>
        /// engine is sent as null when omitted. The two-argument FormatCopyName further down never
        /// passes an engine at all.
        /// </summary>
        internal static string FormatCopyName(string connectionName, ConnectionType connectionType,
            string destinationGroup, ConnectionEngine engine = null)
        {
            return ConnectionService.FormatCopyName(connectionName, connectionType, destinationGroup, engine);
        }

        internal static OpenSessionComment GetMessageOpenSessionFormBrowserExtension(
            Connection connection, out bool cancel)
            => ConnectionService.GetMessageOpenSessionFormBrowserExtension(connection, out cancel);

        internal static bool LoadConnections(
            BaseConnectionDataSource dataSource)
        {
            return ConnectionService.LoadConnections(dataSource);
        }

        internal static void LoadDataSourceSettingsFromOffline(ConnectionEngine engine)
        {
            ConnectionService.LoadDataSourceSettingsFromOffline(engine);
        }

        internal static void LogConnectionCacheInfo(BaseConnectionDataSource dataSource)
        {
            ConnectionService.LogConnectionCacheInfo(dataSource);
        }

        internal static void Logoff()
            => ConnectionService.Logoff();

        /// <summary>
        /// This overload returns nothing, unlike the overloads that take a mode or a parameter and
        /// return a ConnectionResult.
        /// </summary>
        internal static void OpenConnection(Connection connection) => ConnectionService.OpenConnection(connection);

        internal static ConnectionResult OpenConnection(Connection connection,
            OpenConnectionMode mode)
            => ConnectionService.OpenConnection(connection, mode);

        /// <summary>
        /// The (IForm)null cast selects the ConnectionService overload that takes a form, and
        /// passes no form to it.
        /// </summary>
        internal static ConnectionResult OpenConnection(Connection connection,
            OpenConnectionParameter parameter)
            => ConnectionService.OpenConnection(connection, parameter, (IForm)null);

        /// <summary>
        /// Every option passes through in order. By default the connection is copied,
        /// applyOverrideCredentials is true, isOverrideCredentials is false and
        /// credentialResolveMode is Resolving.
        /// </summary>
        internal static Connection Prepare(Connection connection, bool applyCredentials,
            bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true,
            bool isOverrideCredentials = false,
            CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolving)
        {
            return ConnectionService.Prepare(connection, applyCredentials, applyAlternate, applyVPN, copy,
                applyOverrideCredentials, isOverrideCredentials, credentialResolveMode);
        }

        /// <summary>
        /// Takes a single entry and forwards to the singular ConnectionService.RefreshConnection.
        /// The overload with an optional engine goes through RefreshConnections instead.
        /// </summary>
        internal static Business.Results.RefreshConnectionResult RefreshConnections(Connection connection) => ConnectionService.RefreshConnection(connection);

        /// <summary>
        /// Reads Name and ConnectionType from connection, so a null connection throws
        /// NullReferenceException here, before ConnectionService is reached; no engine is passed
        /// on.
        /// </summary>
        internal static string FormatCopyName(Connection connection, string destinationGroup) => ConnectionService.FormatCopyName(connection.Name, connection.ConnectionType, destinationGroup);

        internal static bool RefreshConnections(
            ConnectionEngine engine = null)
            => ConnectionService.RefreshConnections(engine);

        internal static void RefreshDataSourceSettings()
        {
            ConnectionService.RefreshDataSourceSettings();
        }

        /// <summary>
        /// engine is passed on as null when omitted.
        /// </summary>
        internal static void RemoveConnectionByID(System.Guid id,
            ConnectionEngine engine = null) =>
            ConnectionService.RemoveConnectionByID(id, engine);

        /// <summary>
        /// The caller's result list object itself is handed on, so any entries ConnectionService
        /// adds to it appear in the caller's list; dispose is false unless given.
        /// </summary>
        internal static bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result,
            bool dispose = false)
        {
            return ConnectionService.RemoveConnectionsInGroup(connectionGroup, result, dispose);
        }

        /// <summary>
        /// The parameterless form and the data-source form forward to matching ConnectionService
        /// overloads.
        /// </summary>
        internal static void ResetCache() => ConnectionService.ResetCache();

        internal static void ResetCache(BaseConnectionDataSource dataSource) => ConnectionService.ResetCache(dataSource);

        internal static void RestoreConnections(Connection[] newConnections,
            ConnectionEngine engine = null)
        {
            ConnectionService.RestoreConnections(newConnections, engine);
        }

        /// <summary>
        /// With only the first two arguments given, original is null, destination is Private,
        /// refreshTreeWhenOffline is true and skipDataSourceDestination is false.
        /// </summary>
        internal static void SaveConnection(BaseConnectionDataSource connectionDataSource,
            Connection connection, Connection original = null,
            ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Private,
            bool refreshTreeWhenOffline = true, bool skipDataSourceDestination = false)
        {
            ConnectionService.SaveConnection(connectionDataSource, connection, original, destination,
                refreshTreeWhenOffline, skipDataSourceDestination);
        }

        /// <summary>
        /// Has the Comparison&lt;Connection&gt; shape, so it can be passed to List.Sort; the
        /// ordering itself comes from ConnectionService.
        /// </summary>
        internal static int SortConnection(Connection x, Connection y)
        {
            return ConnectionService.SortConnection(x, y);
        }

        #endregion

        internal static Connection CloneConnection(Connection connection, bool cloneSubConnections) => ConnectionService.CloneConnection(connection, cloneSubConnections);

        internal static void CloseConnection(Connection connection) => ConnectionService.CloseConnection(connection);

        /// <summary>
        /// A method rather than a property, so each call goes back to ConnectionService instead of
        /// reading a cached array.
        /// </summary>
        internal static Connection[] ConnectionsNoMultiGroup() => ConnectionService.ConnectionsNoMultiGroup();

        internal static Connection CreateNewConnection(string group, string name, ConnectionType connectionType) => ConnectionService.CreateNewConnection(group, name, connectionType);

        internal static void DeleteConnectionShortcut(BaseConnectionDataSource dataSource, Connection connection) => ConnectionService.DeleteConnectionShortcut(dataSource, connection);

        internal static OpenSessionComment GetMessageOpenSession(Connection connection) => ConnectionService.GetMessageOpenSession(connection);

        internal static OpenSessionComment GetMessagePasswordViewed(Connection connection) => ConnectionService.GetMessagePasswordViewed(connection);

        internal static void LoadConnectionsFromOffline(ConnectionEngine engine) => ConnectionService.LoadConnectionsFromOffline(engine);

        /// <summary>
        /// Opens several entries with one shared parameter and returns a single ConnectionResult,
        /// not one per entry.
        /// </summary>
        internal static ConnectionResult OpenConnections(Connection[] connections, OpenConnectionParameter parameter) => ConnectionService.OpenConnections(connections, parameter);

        internal static void ResetServerInfo() => ConnectionService.ResetServerInfo();
    }
}
