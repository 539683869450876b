using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The entries of the open data source: loaded into its engine, added, saved, deleted and read back through the
    /// data source; made on the fly, prepared with their credentials, and opened through the user interface.
    /// </summary>
    public static class ConnectionService
    {
        #region Constants
        private const int VPN_CONNECT_TIMEOUT = 15000;
        #endregion

        #region Members
        private static readonly ConditionalWeakTable<ConnectionEngine, object> OfflineSettingsLoaded = new ConditionalWeakTable<ConnectionEngine, object>();

        /// <summary>
        /// The log lines of the opened sessions, by entry, completed when they close.
        /// </summary>
        private static readonly Dictionary<Guid, LogConnectionOpenedInfo> OpenedLogs = new Dictionary<Guid, LogConnectionOpenedInfo>();
        #endregion

        #region Properties
        /// <summary>
        /// The entries of the current data source.
        /// </summary>
        public static Connection[] Connections => EngineCurrencyManager.DataSourceEngine?.Connections ?? new Connection[0];

        public static BaseConnectionDataSource DataSource
        {
            get => DataSourceService.DataSource;
            set => DataSourceService.DataSource = value;
        }

        public static string DataSourceID => DataSource?.ID.ToString();

        public static bool IsReadyOrOffline => IsReady || (DataSource?.IsOffline ?? false);

        public static DataSourceSettings DataSourceSettings => DataSourceService.DataSource?.Engine.DataSourceSettings ?? new DataSourceSettings();

        public static bool IsReady
        {
            get => DataSourceService.DataSource?.IsReady ?? false;
            set
            {
                if (DataSourceService.DataSource != null)
                {
                    DataSourceService.DataSource.IsReady = value;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A new entry of the type, made now by the user of the machine.
        /// </summary>
        public static Connection CreateConnectionInstance(ConnectionType connectionType = ConnectionType.Web, bool useDefaultSettings = false)
        {
            var connection = new Connection
            {
                ConnectionType = connectionType,
                CreatedBy = System.Environment.UserName,
                CreationDateTime = System.DateTime.Now,
            };

            // A new credential entry holds a user name and password (the default kind) until another kind is chosen.
            if (connectionType == ConnectionType.Credential)
            {
                connection.Credentials.CredentialType = CredentialResolverConnectionType.Default;
            }

            return connection;
        }

        /// <summary>
        /// The domain that the entry connects with; with applyCredentials, the one of the credential entry it is linked to.
        /// </summary>
        public static string ExtractDomain(Connection connection, bool applyCredentials)
        {
            return ExtractCredentials(connection, applyCredentials, false)?.Domain;
        }

        /// <summary>
        /// The password that the entry connects with; with applyCredentials, the one of the credential entry it is linked to.
        /// </summary>
        public static string ExtractPassword(Connection connection, bool applyCredentials)
        {
            return ExtractCredentials(connection, applyCredentials, false)?.Password;
        }

        /// <summary>
        /// The user name that the entry connects with; with applyCredentials, the one of the credential entry it is linked to.
        /// </summary>
        public static string ExtractUserName(Connection connection, bool applyCredentials)
        {
            return ExtractCredentials(connection, applyCredentials, false)?.UserName;
        }

        /// <summary>
        /// A new entry of a type that is not kept in any data source.
        /// </summary>
        public static Connection CreateConnectionDynamicInstance(ConnectionType connectionType = ConnectionType.Web, bool useDefaultSettings = false)
        {
            return new Connection
            {
                ConnectionType = connectionType,
            };
        }

        public static void LoadDataSourceSettingsFromOfflineIfNotYetLoaded(BaseConnectionDataSource dataSource)
        {
            var engine = dataSource?.Engine;
            if (engine == null || OfflineSettingsLoaded.TryGetValue(engine, out _))
            {
                return;
            }

            var settings = OfflineManager.GetDataSourceSettings(engine);
            if (settings == null)
            {
                return;
            }

            engine.DataSourceSettings = settings;
            OfflineSettingsLoaded.Add(engine, new object());
        }

        public static void Logoff()
        {
            var dataSource = DataSourceService.DataSource;
            if (dataSource == null)
            {
                return;
            }

            dataSource.Logoff();
            dataSource.IsReady = false;
        }

        /// <summary>
        /// Whether the data source's settings keep entries of the descriptor's type from being added.
        /// </summary>
        public static bool IsExcludedType(BaseConnectionTypeDescriptor descriptor)
        {
            return descriptor == null || DataSourceSettings.ExcludedConnectionTypes.Contains(descriptor.Name);
        }

        public static void OpenConnection(Connection connection)
        {
            OpenConnection(connection, OpenConnectionMode.Default);
        }

        /// <summary>
        /// Saves a new entry in the data source and adds it to the data source's entries; the root entry is the engine's root, not one of them.
        /// </summary>
        public static void AddConnection(BaseConnectionDataSource dataSource, Connection connection, bool isSharedTemplate, bool forceSharedConnection = false, bool skipPrivateVaultDataSourceCheck = false)
        {
            connection.SharedTemplate = isSharedTemplate;
            if (string.IsNullOrEmpty(connection.RepositoryID))
            {
                connection.RepositoryID = dataSource.RepositoryID;
            }

            if (!SaveOffline(dataSource, connection, OfflineAction.Add))
            {
                dataSource.SaveConnection(connection);
            }

            if (connection.ConnectionType != ConnectionType.Root)
            {
                dataSource.Engine.InternalConnectionList.Add(connection);
            }
        }

        /// <summary>
        /// Takes the file into a document entry whose data is kept with the entry (embedded or attached): its bytes and size. A linked document keeps only its path.
        /// </summary>
        public static void UpdateDocument(Connection connection, string fileName)
        {
            var document = connection?.Document;
            if (document == null || string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
            {
                return;
            }

            switch (document.DocumentDataMode)
            {
                case DocumentDataMode.Data:
                case DocumentDataMode.Attached:
                case DocumentDataMode.Base64Binary:
                case DocumentDataMode.StoredInDatabase:
                case DocumentDataMode.StoredInDataSource:
                    document.Data = System.IO.File.ReadAllBytes(fileName);
                    document.Size = document.Data.Length;
                    break;
                default:
                    document.Size = new System.IO.FileInfo(fileName).Length;
                    break;
            }
        }

        public static bool CanCloseConnection(Connection connection)
        {
            return OpenedConnectionService.IsOpened(connection);
        }

        public static bool CanFocusConnection(Connection connection)
        {
            return OpenedConnectionService.IsOpened(connection);
        }

        /// <summary>
        /// Whether the entries are open: all of them, or with <paramref name="any"/>, at least one.
        /// </summary>
        public static bool CanFocusConnection(Connection[] connections, bool any)
        {
            return any ? connections.Any(OpenedConnectionService.IsOpened) : connections.All(OpenedConnectionService.IsOpened);
        }

        /// <summary>
        /// Copies of the entries with new IDs; the links between them (credentials, parent, private key) follow the new IDs.
        /// </summary>
        public static Connection[] ChangeConnectionsIDs(Connection[] connections, out Dictionary<string, string> idMapping)
        {
            var copies = connections.Select(c => c.Copy()).ToArray();
            var mapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var copy in copies)
            {
                var newID = Guid.NewGuid();
                mapping[copy.ID.ToString()] = newID.ToString();
                copy.ID = newID;
            }

            string Map(string id) => id != null && mapping.TryGetValue(id, out var newID) ? newID : id;
            foreach (var copy in copies)
            {
                copy.CredentialConnectionID = Map(copy.CredentialConnectionID);
                copy.PrivateKeyConnectionID = Map(copy.PrivateKeyConnectionID);
                copy.PersonalConnectionID = Map(copy.PersonalConnectionID);
            }

            idMapping = mapping;
            return copies;
        }

        /// <summary>
        /// A new entry of the type named, e.g. "RDPConfigured", or null when no type has that name.
        /// </summary>
        public static Connection CreateConnectionByTypeName(string connectionTypeName, string subType)
        {
            if (!Enum.TryParse(connectionTypeName, true, out ConnectionType connectionType))
            {
                return null;
            }

            var connection = CreateConnectionInstance(connectionType);
            connection.ConnectionSubType = subType;
            return connection;
        }

        /// <summary>
        /// A new group entry inside <paramref name="currentGroup"/>.
        /// </summary>
        public static Connection CreateGroupConnection(string currentGroup)
        {
            var connection = CreateConnectionInstance(ConnectionType.Group);
            connection.Group = currentGroup;
            return connection;
        }

        /// <summary>
        /// A group entry that stands for a group path that no group entry holds.
        /// </summary>
        public static Connection CreateVirtualGroupConnection(string currentGroup)
        {
            return new Connection
            {
                ConnectionType = ConnectionType.Group,
                Group = currentGroup,
                Name = currentGroup?.Split('\\').Last(),
            };
        }

        public static bool DeleteConnection(BaseConnectionDataSource connectionDataSource, Connection connection)
        {
            var deleted = SaveOffline(connectionDataSource, connection, OfflineAction.Delete) || connectionDataSource.DeleteConnection(connection);
            connectionDataSource.Engine.InternalConnectionList.Remove(connection);
            return deleted;
        }

        public static bool DeleteConnection(BaseConnectionDataSource connectionDataSource, Connection connection, ConnectionDataSourceDestination destination)
        {
            return DeleteConnection(connectionDataSource, connection);
        }

        /// <summary>
        /// Puts the entries into the engine, in place of those of the same ID; with mergeToOffline, into its offline copy too.
        /// </summary>
        public static void DoMergeConnections(ConnectionEngine engine, Connection[] connectionList, bool mergeToOffline = true)
        {
            foreach (var connection in connectionList)
            {
                engine.InternalConnectionList.Remove(connection);
                engine.InternalConnectionList.Add(connection);
            }

            if (mergeToOffline)
            {
                engine.OfflineEngine?.Add(connectionList);
            }
        }

        /// <summary>
        /// The user name, domain and password that the entry connects with (see ResolvedCredentialsOf), or null when its credential entry's resolver fails
        /// or stops (a licence check, a cancelled prompt); with resolve, the passwords that the data source keeps apart decrypted.
        /// </summary>
        public static CredentialInfo ExtractCredentials(Connection connection, bool applyCredentials, bool resolve)
        {
            var source = GetCredentialSource(connection, applyCredentials);
            if (resolve && source != null && DataSource != null && DataSource.MustResolveSensitiveProperties)
            {
                // A data source that keeps the passwords encrypted apart (the Hub): a copy with them decrypted.
                source = source.Clone(true);
                DataSourceService.ResolvePasswords(source);
            }

            return ResolvedCredentialsOf(source, connection, applyCredentials, CredentialResolveMode.None);
        }

        public static string ExtractHostName(Connection connection, bool applyCredentials)
        {
            return ConnectionTypeService.GetHost(connection);
        }

        public static void FocusConnection(Connection connection)
        {
            UIService.TryFocus(connection);
        }

        /// <summary>
        /// The name a copy takes in the destination group: "X - Copy", then "X - Copy (2)" ... while the name is taken there.
        /// </summary>
        public static string FormatCopyName(string connectionName, ConnectionType connectionType, string destinationGroup, ConnectionEngine engine = null)
        {
            var names = new HashSet<string>((engine ?? DataSource?.Engine)?.Connections.Where(c => c.ConnectionType == connectionType && string.Equals(c.GroupMain ?? string.Empty, destinationGroup ?? string.Empty, StringComparison.OrdinalIgnoreCase)).Select(c => c.Name) ?? new string[0], StringComparer.OrdinalIgnoreCase);
            var name = connectionName + " - Copy";
            for (var i = 2; names.Contains(name); i++)
            {
                name = $"{connectionName} - Copy ({i})";
            }

            return name;
        }

        /// <summary>
        /// The comment that the browser extension gives when it opens the entry; it gives none.
        /// </summary>
        public static OpenSessionComment GetMessageOpenSessionFormBrowserExtension(Connection connection, out bool cancel)
        {
            cancel = false;
            return null;
        }

        /// <summary>
        /// Reads the data source's entries into its engine (its root entry as the engine's root), its settings too, and marks it ready.
        /// </summary>
        public static bool LoadConnections(BaseConnectionDataSource dataSource)
        {
            var engine = dataSource.Engine;
            var offline = dataSource.SupportOfflineMode && dataSource.IsOffline;
            var connections = offline ? OfflineManager.PreloadConnections(dataSource)?.ToArray() : dataSource.GetConnections();
            engine.Reset(true, true, false);
            if (connections == null)
            {
                // The data source couldn't be read (not reached, or the user cancelled): it shows no entries.
                dataSource.IsReady = false;
                return false;
            }

            foreach (var connection in connections)
            {
                if (connection.ConnectionType == ConnectionType.Root)
                {
                    engine.RootConnection = connection;
                    continue;
                }

                engine.InternalConnectionList.Add(connection);
            }

            engine.DataSourceSettings = offline ? OfflineManager.GetDataSourceSettings(engine) ?? new DataSourceSettings() : dataSource.GetDataSourceSettings();
            if (dataSource.SupportOfflineMode && !dataSource.IsOffline)
            {
                // The offline cache keeps a copy of what was read and of the user's security and settings, for going offline
                // (not when the entries came from it: the data source went offline while signing in).
                OfflineManager.Merge(engine, connections);
                OfflineManager.Save(dataSource);
            }

            engine.IsLoaded = true;
            dataSource.IsReady = true;
            return true;
        }

        public static void LoadDataSourceSettingsFromOffline(ConnectionEngine engine)
        {
            var settings = OfflineManager.GetDataSourceSettings(engine);
            if (settings != null)
            {
                engine.DataSourceSettings = settings;
            }
        }

        public static void LogConnectionCacheInfo(BaseConnectionDataSource dataSource)
        {
            ProfileService.LogDebug($"{dataSource.Name}: {dataSource.Engine.InternalConnectionList.List.Length} entries in the cache {dataSource.ConnectionCacheID}");
        }

        /// <summary>
        /// Opens the entry: a session kind in its embedded view (EmbeddedViewManager), prepared with its credentials, after
        /// the open comment that the entry asks for; the entry is then among the opened ones. Other kinds are executed by the
        /// user interface. Null when the session did not open.
        /// </summary>
        public static ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
        {
            if (!EmbeddedViewManager.SupportsEmbeddedView(connection))
            {
                UIService.ExecuteEntry(connection, mode);
                return new ConnectionResult();
            }

            OpenSessionComment comment = GetMessageOpenSession(connection);
            OpenVPN(connection);
            var result = new EmbeddedConnectionResult(connection.ConnectionType, Prepare(connection, true, false, true), mode);
            if (EmbeddedViewManager.OpenEmbeddedView(result) == null)
            {
                return null;
            }

            OpenedConnectionService.OpenedConnections.Add(connection);
            var log = new LogConnectionOpenedInfo(connection, DataSourceID, connection.RepositoryID, comment.Message, ConnectionTypeService.GetHostUserName(result.Connection), Guid.NewGuid())
            {
                Comment = comment.Message,
                IsEmbedded = mode != OpenConnectionMode.External && mode != OpenConnectionMode.FullScreen,
                OpenConnectionMode = mode,
                SupportClose = true,
            };
            OpenedLogs[connection.ID] = log;
            LogManager.LogConnectionOpened(log, true);
            return result;
        }

        public static ConnectionResult OpenConnection(Connection connection, OpenConnectionParameter parameter, IForm form)
        {
            return OpenConnection(connection, parameter.Mode);
        }

        /// <summary>
        /// The entry ready to open: a copy unless told otherwise, with the credentials of the entry it is linked to when asked.
        /// </summary>
        public static Connection Prepare(Connection connection, bool applyCredentials, bool applyAlternate, bool applyVPN, bool copy = true, bool applyOverrideCredentials = true, bool isOverrideCredentials = false, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolving)
        {
            var prepared = copy ? connection.Copy() : connection;
            if (applyCredentials && !string.IsNullOrEmpty(connection.CredentialConnectionID))
            {
                var credentials = ResolvedCredentialsOf(GetCredentialSource(connection, true), connection, true, credentialResolveMode == CredentialResolveMode.Resolving ? CredentialResolveMode.None : credentialResolveMode);
                prepared.SetUserName(credentials?.UserName);
                prepared.SetPassword(credentials?.Password);
                prepared.Domain = credentials?.Domain;
            }

            return prepared;
        }

        public static bool RefreshConnections(ConnectionEngine engine = null)
        {
            var dataSource = engine?.DataSource ?? DataSource;
            return dataSource != null && LoadConnections(dataSource);
        }

        public static void RefreshDataSourceSettings()
        {
            DataSource.Engine.DataSourceSettings = DataSource.GetDataSourceSettings();
        }

        public static void RemoveConnectionByID(Guid id, ConnectionEngine engine = null)
        {
            var list = (engine ?? DataSource.Engine).InternalConnectionList;
            list.Remove(new Connection { ID = id });
        }

        /// <summary>
        /// Takes the entries of the group and of its sub-groups out of the engine, into <paramref name="result"/>.
        /// </summary>
        public static bool RemoveConnectionsInGroup(Connection connectionGroup, List<Connection> result, bool dispose = false)
        {
            var list = DataSource.Engine.InternalConnectionList;
            var path = connectionGroup.GroupMain;
            foreach (var connection in list.List.Where(c => c.GroupMain != null && (string.Equals(c.GroupMain, path, StringComparison.OrdinalIgnoreCase) || c.GroupMain.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase))))
            {
                list.Remove(connection);
                result.Add(connection);
                if (dispose)
                {
                    connection.Dispose();
                }
            }

            return result.Count > 0;
        }

        public static void ResetCache()
        {
            ResetCache(DataSource);
        }

        /// <summary>
        /// Forgets what the data source's engine holds, so that the entries are read again.
        /// </summary>
        public static void ResetCache(BaseConnectionDataSource dataSource)
        {
            dataSource.ResetConnectionCache();
            dataSource.Engine.Reset(true, false, false);
            dataSource.Engine.IsLoaded = false;
        }

        /// <summary>
        /// Puts back entries taken out of the engine.
        /// </summary>
        public static void RestoreConnections(Connection[] newConnections, ConnectionEngine engine = null)
        {
            var list = (engine ?? DataSource.Engine).InternalConnectionList;
            foreach (var connection in newConnections)
            {
                list.Remove(connection);
                list.Add(connection);
            }
        }

        /// <summary>
        /// Saves the entry in the data source and puts it in the engine in place of its former state.
        /// </summary>
        public static void SaveConnection(BaseConnectionDataSource connectionDataSource, Connection connection, Connection original = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Private, bool refreshTreeWhenOffline = true, bool skipDataSourceDestination = false)
        {
            if (!SaveOffline(connectionDataSource, connection, null))
            {
                connectionDataSource.SaveConnection(connection);
            }

            if (connection.ConnectionType == ConnectionType.Root)
            {
                return;
            }

            var list = connectionDataSource.Engine.InternalConnectionList;
            list.Remove(connection);
            list.Add(connection);
        }

        public static int SortConnection(Connection x, Connection y)
        {
            return string.Compare(x?.Name, y?.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Opens first the session that the entry's VPN Tunnel Gateway names (an existing session or SSH session) when it
        /// is not open yet, and waits until it is connected; the opening is cancelled when it can't be.
        /// </summary>
        private static void OpenVPN(Connection connection)
        {
            VPNConnection vpn = connection.VPN;
            if (vpn == null || vpn.Mode == VPNMode.None || string.IsNullOrEmpty(vpn.ExistingSessionID)
                || (vpn.Application != VPNApplication.ExistingSession && vpn.Application != VPNApplication.ExistingSSH && vpn.Application != VPNApplication.ExistingSsh))
            {
                return;
            }

            Connection gateway = EngineCurrencyManager.DataSourceEngine?.FindConnection(vpn.ExistingSessionID);
            if (gateway == null || gateway.ID == connection.ID)
            {
                throw new UserCancelConnectionException();
            }

            if (!OpenedConnectionService.IsOpened(gateway) && OpenConnection(gateway, OpenConnectionMode.Default) == null)
            {
                throw new UserCancelConnectionException();
            }

            if (!EmbeddedViewManager.WaitConnected(gateway, VPN_CONNECT_TIMEOUT))
            {
                throw new UserCancelConnectionException();
            }
        }

        private static Connection GetCredentialSource(Connection connection, bool applyCredentials)
        {
            if (!applyCredentials || string.IsNullOrEmpty(connection.CredentialConnectionID))
            {
                return connection;
            }

            return EngineCurrencyManager.DataSourceEngine?.FindConnection(connection.CredentialConnectionID) ?? connection;
        }

        /// <summary>
        /// While the data source is offline, the change goes to its offline cache, to be synced on going online; true when it did.
        /// </summary>
        private static bool SaveOffline(BaseConnectionDataSource dataSource, Connection connection, OfflineAction? action)
        {
            if (!dataSource.SupportOfflineMode || !dataSource.IsOffline || dataSource != DataSourceService.DataSource)
            {
                return false;
            }

            if (action.HasValue)
            {
                connection.OfflineAction = action.Value;
            }

            OfflineManager.SyncWithOffline(connection, dataSource);
            return true;
        }

        /// <summary>
        /// The user name, password and domain that the entry connects with, read from <paramref name="source"/> (GetCredentialSource). With
        /// applyCredentials, a credential entry (the one the entry is linked to, or the entry itself) gives those of its resolver (null when
        /// it fails); otherwise they come from where the kind keeps them.
        /// </summary>
        private static CredentialInfo ResolvedCredentialsOf(Connection source, Connection connection, bool applyCredentials, CredentialResolveMode resolveMode)
        {
            if (applyCredentials && source.ConnectionType == ConnectionType.Credential)
            {
                return CredentialTypeService.GetCredentialResolved(source, connection, CredentialRepositoryDestination.Default, resolveMode);
            }

            var credentials = CredentialsOf(source);
            return new CredentialInfo
            {
                Domain = credentials.Domain,
                UserName = credentials.UserName,
                Password = credentials.Password,
            };
        }

        /// <summary>
        /// The user name, password and domain of an entry, from where its kind keeps them.
        /// </summary>
        internal static (string UserName, string Password, string Domain) CredentialsOf(Connection source)
        {
            switch (source.ConnectionType)
            {
                case ConnectionType.Credential:
                case ConnectionType.CredentialEntry:
                    return (source.Credentials.UserName, source.Credentials.Password, source.Credentials.Domain);
                case ConnectionType.DataEntry:
                    return (source.DataEntry.UserName, source.DataEntry.Password, source.DataEntry.Domain);
                case ConnectionType.ProxyTunnel:
                    return (source.ProxyTunnel.Username, source.ProxyTunnel.Password, source.Domain);
                case ConnectionType.VPN:
                    return (source.VPN.UserName, source.VPN.Password, source.VPN.Domain);
                default:
                    return Connection.IsTerminalType(source.ConnectionType)
                        ? (source.Terminal.Username, source.Terminal.Password, source.Terminal.Domain)
                        : (source.UserName, source.Password, source.Domain);
            }
        }
        #endregion

        /// <summary>
        /// A copy of the entry with a new ID, with copies of its sub connections when asked.
        /// </summary>
        public static Connection CloneConnection(Connection connection, bool cloneSubConnections)
        {
            var clone = connection.Clone(false, false);
            if (cloneSubConnections)
            {
                foreach (var child in connection.Children)
                {
                    clone.AddChild(CloneConnection(child, true));
                }
            }

            return clone;
        }

        public static void CloseConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            OpenedConnectionService.OpenedConnections.RemoveAll(c => c.ID == connection.ID);
            EmbeddedViewManager.CloseEmbeddedViews(connection);

            if (OpenedLogs.TryGetValue(connection.ID, out LogConnectionOpenedInfo opened))
            {
                OpenedLogs.Remove(connection.ID);
                var activeTime = (int)(DateTime.Now - opened.StartDateTime).TotalSeconds;
                LogManager.LogConnectionClosed(new LogConnectionClosedInfo(opened.ResultID.ToString(), DataSourceID, connection.RepositoryID, connection, null, false, activeTime), true);
            }
        }

        /// <summary>
        /// The entries of the data source, each once (an entry with shortcuts in several folders is not repeated).
        /// </summary>
        public static Connection[] ConnectionsNoMultiGroup()
        {
            return ConnectionsNoMultiGroup(DataSource?.Engine);
        }

        public static Connection[] ConnectionsNoMultiGroup(ConnectionEngine engine)
        {
            return engine?.Connections.GroupBy(c => c.ID).Select(g => g.First()).ToArray() ?? new Connection[0];
        }

        public static Connection CreateNewConnection(string group, string name, ConnectionType connectionType)
        {
            var connection = CreateConnectionInstance(connectionType, true);
            connection.Group = group;
            connection.Name = name;
            connection.RepositoryID = DataSource?.RepositoryID;
            return connection;
        }

        /// <summary>
        /// Removes one folder of an entry that stands in several (a shortcut) and keeps the entry in the others.
        /// </summary>
        public static void DeleteConnectionShortcut(BaseConnectionDataSource dataSource, Connection connection)
        {
            if (connection == null || connection.Groups.Length < 2)
            {
                return;
            }

            var original = connection.Clone(true);
            connection.Group = string.Join(";", connection.Groups.Skip(1));
            SaveConnection(dataSource, connection, original);
        }

        /// <summary>
        /// The comment that goes with the opening of a session: asked when the entry's events prompt for it (a required
        /// one can't be left empty); cancelling the question cancels the opening.
        /// </summary>
        public static OpenSessionComment GetMessageOpenSession(Connection connection)
        {
            if (connection?.Events == null || !connection.Events.OpenCommentPrompt)
            {
                return new OpenSessionComment();
            }

            Core.ILogOpenConnectionComment answer = UIService.ShowConnectionLogOpenConnectionCommentView(connection.Name, connection.Events.OpenCommentIsRequired, false);
            if (answer == null || answer.Canceled)
            {
                throw new UserCancelConnectionException();
            }

            return new OpenSessionComment { Message = answer.Message, TicketNumber = answer.TicketNumber };
        }

        /// <summary>
        /// The comment that goes with the viewing of a password; none is asked for.
        /// </summary>
        public static OpenSessionComment GetMessagePasswordViewed(Connection connection)
        {
            return new OpenSessionComment();
        }

        /// <summary>
        /// Replaces the entries of the engine with those of its offline file.
        /// </summary>
        public static void LoadConnectionsFromOffline(ConnectionEngine engine)
        {
            var offline = engine?.OfflineEngine;
            if (offline == null)
            {
                return;
            }

            var connections = offline.LoadConnectionsFromOfflineFile().ToArray();
            foreach (var connection in engine.Connections)
            {
                engine.InternalConnectionList.Remove(connection);
            }

            DoMergeConnections(engine, connections, false);
        }

        public static ConnectionResult OpenConnections(Connection[] connections, OpenConnectionParameter parameter)
        {
            ConnectionResult result = null;
            foreach (var connection in connections ?? new Connection[0])
            {
                result = OpenConnection(connection, parameter, null);
            }

            return result;
        }

        /// <summary>
        /// Reads the entries of the data source again and gives the entry as it now stands.
        /// </summary>
        public static RefreshConnectionResult RefreshConnection(Connection connection)
        {
            var engine = connection != null && connection.IsPrivate ? EngineCurrencyManager.PrivateVaultEngine : DataSource?.Engine;
            var refreshed = RefreshConnections(engine);
            return new RefreshConnectionResult
            {
                Connection = connection == null ? null : engine?.FindConnection(connection.ID) ?? connection,
                HasRefreshed = refreshed,
            };
        }

        /// <summary>
        /// Reads the settings of the current data source again from it, dropping what the engine kept.
        /// </summary>
        public static void ResetServerInfo()
        {
            var dataSource = DataSource;
            if (dataSource?.Engine == null || !dataSource.IsDataSourceSettingsSupported)
            {
                return;
            }

            dataSource.Engine.DataSourceSettings = dataSource.GetDataSourceSettings() ?? new DataSourceSettings();
        }
    }
}
