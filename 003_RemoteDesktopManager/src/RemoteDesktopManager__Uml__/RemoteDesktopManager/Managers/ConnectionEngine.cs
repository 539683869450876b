/*
 * Keeps the in-memory set of connections for one data source and answers queries over it: filtered
 * views by connection kind, lookups by ID, group name or parent, linked-connection searches,
 * offline-mode flags, security-provider settings and the data source's root connection. Most views
 * read InternalConnectionList directly or through ConnectionsCache, which first refreshes a
 * private vault that is not yet loaded; the views that need sub-connections build on
 * ConnectionWithSubConnections. The data source is held weakly and found again by its stored ID
 * once collected, and in private vault mode settings and security values are redirected to the
 * parent data source's engine or to per-user settings. Group lookups go through two name-keyed
 * dictionaries of weak references, each locked on the dictionary itself. The root connection is
 * created lazily, and an isNew flag decides whether SaveRoot adds it or updates it.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Business.IO;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Built through the internal constructor from a BaseConnectionDataSource. All caches below
    /// belong to the instance, except the shared empty settings object.
    /// </summary>
    public class ConnectionEngine : IConnectionEngine
    {
        #region Variables

        /// <summary>
        /// Fallback returned by the DataSourceSettings getter when no settings were assigned.
        /// Because it is static, every engine hands out this same instance, so a change made to it
        /// through one engine is seen by all of them.
        /// </summary>
        private static readonly DataSourceSettings emptyDataSourceSettings = new DataSourceSettings { UseLegacySecurity = false };
        private readonly ConnectionEngineStats stats;
        private DataSourceSettings dataSourceSettings;
        /// <summary>
        /// Holds the last private vault provider settings string that the SecurityProviderSettings
        /// getter read or generated. It is overwritten on each read rather than served back as a
        /// cache.
        /// </summary>
        private string privateVaultSecurityProviderSettings;
        /// <summary>
        /// Resolved lazily by SecurityProvider and cleared by ClearDataSourceSettings, so the next
        /// read looks the provider up again by name.
        /// </summary>
        private ISecurityProvider securityProvider;
        /// <summary>
        /// Weak, so the engine does not keep its data source alive. DataSource finds it again by
        /// DataSourceID when the target has been collected.
        /// </summary>
        private WeakReference<BaseConnectionDataSource> weakDataSource;
        /// <summary>
        /// True only between InitRootConnection and the next SaveRoot or accepted RootConnection
        /// assignment. SaveRoot uses it to choose between adding the root and saving it.
        /// </summary>
        private bool isNew = false;
        private Connection rootConnection;
        /// <summary>
        /// Name-keyed lookup cache for real group connections. Its values are weak references, so
        /// an entry can go dead once its group is collected, and dead entries are removed on the
        /// next read.
        /// </summary>
        private readonly Dictionary<string, WeakReference> groupsDictionary = new Dictionary<string, WeakReference>();
        private readonly InternalConnectionList internalConnectionList = new InternalConnectionList();
        private readonly SortableBindingList<Connection> sharedTemplates = new SortableBindingList<Connection>();
        /// <summary>
        /// Same layout as groupsDictionary, but for the virtual group connections that
        /// GetVirtualGroupConnection creates on demand.
        /// </summary>
        private readonly Dictionary<string, WeakReference> virtualGroupsDictionary = new Dictionary<string, WeakReference>();
        /// <summary>
        /// Guards writes to rootConnection in the setter, InitRootConnection, SaveRoot and
        /// ClearRoot.
        /// </summary>
        private readonly object rootConnectionLock = new object();


        #endregion



        #region Constructor

        internal ConnectionEngine(BaseConnectionDataSource dataSource)
        {
            // The ID and repository ID are copied out of the data source here so they stay
            // available after the weakly held data source is collected; the DataSource getter
            // relies on DataSourceID to find it again.
            weakDataSource = new WeakReference<BaseConnectionDataSource>(dataSource);
            DataSourceID = dataSource.ID;
            RepositoryID = dataSource.RepositoryID;
            stats = new ConnectionEngineStats(this);
        }

        #endregion



        #region Public

        public Connection[] ApplicationTools
        {
            get
            {
                // Like most filtered views below, any exception raised while filtering is logged
                // at debug level and an empty array is returned instead, so these getters never
                // return null.
                try
                {
                    //no shared template
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsApplicationTool(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Computers
        {
            get
            {
                try
                {
                    // Matches Host-type connections in the top-level list only. Hosts differs: it
                    // filters Computer-type entries over ConnectionWithSubConnections and so
                    // includes children.
                    return this.InternalConnectionList.List.Where(connection => connection is { ConnectionType: ConnectionType.Host } && !connection.SharedTemplate).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Connections
        {
            get
            {
                // Sorting is skipped while the data source is in a batch; a null data source still
                // sorts. This getter has no exception handling, unlike the filtered views.
                if (this.DataSource is null || !this.DataSource.IsInBatch)
                    this.InternalConnectionList.Sort(false);

                return this.InternalConnectionList.ToArray();
            }
        }

        public Connection[] ConnectionStrings
        {
            get
            {
                try
                {
                    // Keeps top-level credential entries whose credential type is
                    // ConnectionString, excluding shared templates.
                    return this.InternalConnectionList.List.Where(connection => connection.ConnectionType == ConnectionType.Credential && connection.Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString && !connection.SharedTemplate).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Contacts
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsContactType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Credentials
        {
            get
            {
                try
                {
                    //no shared template
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsCredentialType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Connections List With Subconnections of DataEntry + Credentials (connection not shared)
        /// </summary>
        public Connection[] CredentialsAndCredentialDataEntries
        {
            get
            {
                try
                {
                    // && binds tighter than ||, so a connection qualifies when it is not a shared
                    // template and is either a Credential or a DataEntry whose data entry has the
                    // Credential type. Children are included because the source is
                    // ConnectionWithSubConnections.
                    return this.ConnectionWithSubConnections.Where(connection => !connection.SharedTemplate && (connection.ConnectionType == ConnectionType.Credential || connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.Credential))).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Connections List With Subconnections
        /// use in credential list
        /// templates are excl in ConnectionWithSubConnections
        /// </summary>
        public Connection[] CredentialsWithSubConnections
        {
            get
            {
                try
                {
                    // Applies the same credential test as Credentials, but to the top-level
                    // connections plus their children.
                    return ConnectionWithSubConnections.Where(connection => ConnectionDefinitionManager.IsCredentialType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] DataEntries
        {
            get
            {
                try
                {
                    //no shared template
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsDataEntryType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }
        
        public Connection[] Documents
        {
            get
            {
                try
                {
                    //no shared template
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsDocumentType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }
        public Connection[] ExistingSessionAsVPNs
        {
            get
            {
                // Collects the connections referenced as an existing VPN session by non-template,
                // non-VPN connections that have a VPN mode set. IndexOf keeps the list free of
                // repeats, so two connections sharing one session ID yield one entry. IDs that do
                // not parse or resolve are skipped, because FindConnection returns null for them.
                // There is no try/catch here.
                List<Connection> list = new List<Connection>();
                foreach (Connection connection in InternalConnectionList.List.Where(connection => !connection.SharedTemplate && connection.ConnectionType != ConnectionType.VPN && connection.VPN.Mode != VPNMode.None && !string.IsNullOrEmpty(connection.VPN.ExistingSessionID)))
                {
                    Connection vpnConnection = FindConnection(connection.VPN.ExistingSessionID);

                    if (vpnConnection != null && list.IndexOf(vpnConnection) < 0)
                        list.Add(vpnConnection);
                }

                return list.ToArray();
            }
        }

        public Connection[] Groups
        {
            get
            {
                try
                {
                    //no shared template
                    return this.InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsGroupType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }




        /// <summary>
        /// Searches children as well, because it reads ConnectionWithSubConnections.
        /// </summary>
        public Connection[] Hosts
        {
            get
            {
                try
                {
                    //no shared template
                    return ConnectionWithSubConnections.Where(connection => !connection.SharedTemplate && connection.ConnectionType == ConnectionType.Computer).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// The three macro views differ only in the SessionToolManager test they apply. Each one
        /// excludes shared templates and looks at top-level connections only.
        /// </summary>
        public Connection[] MacroOrScriptOnly
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => !connection.SharedTemplate && SessionToolManager.IsMacroOrScriptOnly(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }
        public Connection[] Macros
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => !connection.SharedTemplate && SessionToolManager.IsMacro(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }
        public Connection[] MacroScriptTools
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => !connection.SharedTemplate && SessionToolManager.IsMacroScriptTool(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }
        public Connection[] OTPCredentials
        {
            get
            {
                try
                {
                    // A credential qualifies when its type is OTPOnly, or when its type is Default
                    // and it carries a non-empty OTPKey. Shared templates are excluded, and
                    // children are searched.
                    return this.ConnectionWithSubConnections.Where(connection => ((!connection.SharedTemplate) && (connection.ConnectionType == ConnectionType.Credential) && ((connection.Credentials.CredentialType == CredentialResolverConnectionType.OTPOnly) || ((connection.Credentials.CredentialType == CredentialResolverConnectionType.Default) && (!string.IsNullOrEmpty(connection.Credentials.OTPKey)))))).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Returns Document-type connections whose document type is Phonebook, from the top-level
        /// list only.
        /// </summary>
        public Connection[] Phonebooks
        {
            get
            {
                try
                {
                    //no shared template
                    return this.InternalConnectionList.List.Where(connection => !connection.SharedTemplate && connection.ConnectionType == ConnectionType.Document && connection.Document.DocumentType == DocumentConnectionType.Phonebook).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] QuickScriptSupportedOnly
        {
            get
            {
                try
                {
                    // The service method is passed directly as the predicate, so no
                    // shared-template filter is applied in this view.
                    return InternalConnectionList.List.Where(SessionToolTypeService.IsQuickScriptSupported).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Connections List With Subconnections
        /// </summary>
        public Connection[] ConnectionWithSubConnections
        {
            get
            {
                // Result order: every top-level connection first, then the ChildrenSorted list of
                // each parent, in the order the parents appear. Example: parents P1 (children a,
                // b) and P2 (child c) give P1, P2, a, b, c. Exceptions from this getter are not
                // caught here; ConnectionsCache handles its own.
                List<Connection> connections = new List<Connection>();
                var connectionsList = ConnectionsCache;
                connections.AddRange(connectionsList);
                foreach (Connection connection in connectionsList.Where(connection => connection is { HasChildren: true }))
                {
                    connections.AddRange(connection.ChildrenSorted);
                }
                return connections.ToArray();
            }
        }

        public Connection[] SessionTools
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => connection is { ConnectionType: ConnectionType.Tools } && !connection.SharedTemplate).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Sessions
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsSessionType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        public Connection[] Sync
        {
            get
            {
                try
                {
                    //no shared template
                    return this.InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsSyncType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, so a caller that changes it changes the engine's
        /// templates. Reset clears it when clearTemplates is true.
        /// </summary>
        public SortableBindingList<Connection> Templates => this.sharedTemplates;

        public Connection[] VPNs
        {
            get
            {
                try
                {
                    return InternalConnectionList.List.Where(connection => ConnectionDefinitionManager.IsVPNType(connection)).ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return Array.Empty<Connection>();
                }
            }
        }

        #endregion



        #region Internal

        /// <summary>
        /// Exposes the live dictionary. The helpers in this class lock on this dictionary instance
        /// whenever they read or write it.
        /// </summary>
        public Dictionary<string, WeakReference> GroupsDictionary => groupsDictionary;

        public InternalConnectionList InternalConnectionList => internalConnectionList;

        public bool IsLoaded { get; set; }

        public Connection NullGroupConnection { get; private set; }

        /// <summary>
        /// Each read recomputes the counts before returning the same stats object.
        /// </summary>
        public ConnectionEngineStats Stats { get
            {
                this.stats?.SetCounts();
                return stats;
            }
        }

        public Dictionary<string, WeakReference> VirtualGroupsDictionary => virtualGroupsDictionary;

        #endregion



        #region Properties

        public BaseConnectionDataSource DataSource
        {
            get
            {
                // When the weak target is gone, searches DataSourceManager.DataSources by ID, then
                // the hub data sources whose UserVaultId equals the stored ID. Any match is bound
                // to the weak reference again. When nothing is found, the getter returns null.
                if (this.weakDataSource.TryGetTarget(out BaseConnectionDataSource dataSource))
                    return dataSource;

                dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.ID == this.DataSourceID);

                if (dataSource is null)
                    dataSource = DataSourceManager.DataSources.OfType<HubConnectionDataSource>().FirstOrDefault(d => d.UserVaultId == this.DataSourceID);

                if (dataSource is not null)
                    this.SetDataSource(dataSource);

                return dataSource;
            }
        }

        public Guid DataSourceID { get; private set; }

        public DataSourceSettings DataSourceSettings
        {
            get
            {
                // In private vault mode the settings belong to the parent data source, so both
                // reads and writes go to its engine. Otherwise the getter always returns an
                // object, because of the shared empty fallback.
                if (this.DataSource.PrivateVaultMode)
                    return this.DataSource.PrivateVaultParentDataSource.Engine.DataSourceSettings;

                return this.dataSourceSettings ?? emptyDataSourceSettings;
            }
            set
            {
                if (this.DataSource.PrivateVaultMode)
                {
                    this.DataSource.PrivateVaultParentDataSource.Engine.DataSourceSettings = value;
                    return;
                }

                // The field is updated before SecurityManager.ApplyDataSourceSettings receives
                // this engine.
                this.dataSourceSettings = value;
                SecurityManager.ApplyDataSourceSettings(this);
            }
        }

        public Dictionary<string, Connection> GroupsCached
        {
            get { return this.InternalConnectionList.GroupsCached; }
        }

        public Connection[] ConnectionsCache
        {
            get
            {
                try
                {
                    // A private vault that has not finished loading is refreshed first, and this
                    // happens on every read until IsLoaded is set. If the refresh throws, the
                    // error is logged and the current list is still returned. Unlike Connections,
                    // nothing is sorted.
                    if (this.DataSource.PrivateVaultMode && !this.IsLoaded)
                    {
                        PrivateConnectionManager.Refresh(this.DataSource);    
                    }
                    
                    return InternalConnectionList.ToArray();
                }
                catch (Exception exception)
                {
                    LogManager.LogDebug(exception);
                    return InternalConnectionList.ToArray();
                }
            }
        }

        /// <summary>
        /// A data source that cannot be found counts as online.
        /// </summary>
        public bool IsOffline => this.DataSource?.IsOffline ?? false;

        public BaseOfflineEngine OfflineEngine => this.DataSource.OfflineEngine;

        public OfflineMode OfflineMode
        {
            get
            {
                if (this.DataSource is null)
                    return OfflineMode.None;

                // The flags are combined with bitwise AND, so each source can only remove modes:
                // the policy, the data source's own setting, and All or None depending on
                // SupportOfflineMode. Example: when the data source does not support offline mode,
                // the last mask is None and the result is None whatever the others allow.
                OfflineMode offlineMode = PolicyManager.Policy.OfflineMode & this.DataSource.OfflineMode & (this.DataSource.SupportOfflineMode ? OfflineMode.All : OfflineMode.None);
                // A data source that is not ready returns right after these three masks and skips
                // the repository, settings and custom-security checks below.
                if (!this.DataSource.IsReady)
                    return offlineMode;

                // A missing repository counts as allowed. The next two masks apply only while
                // OfflineManager.AllowOfflineCheck is true, and the custom-security mask also
                // needs IsSecuritySupported; otherwise they AND with All and change nothing. The
                // settings mask comes from EngineCurrencyManager.DataSourceEngine rather than from
                // this engine.
                offlineMode &= (this.DataSource.Repository?.IsAllowedOffline ?? true) ? OfflineMode.All : OfflineMode.None;
                offlineMode &= OfflineManager.AllowOfflineCheck ? EngineCurrencyManager.DataSourceEngine.DataSourceSettings.OfflineMode : OfflineMode.All;
                offlineMode &= OfflineManager.AllowOfflineCheck && this.DataSource.IsSecuritySupported ? SecurityManager.CustomSecurity.OfflineMode : OfflineMode.All;

                return offlineMode;
            }
        }

        public Dictionary<Guid, Connection> Parents
        {
            get { return this.InternalConnectionList.ParentsCached; }
        }

        public string RepositoryID { get; private set; }

        public ISecurityProvider SecurityProvider
        {
            get
            {
                // Once a non-null provider has been found it is kept. A lookup that yields null is
                // repeated on every read, because only a non-null field short-circuits.
                if (this.securityProvider is not null)
                    return this.securityProvider;

                this.securityProvider = SecurityProviderManager.FindSecurityProvider(this.SecurityProviderName, true);
                return this.securityProvider;
            }
            set
            {
                // The provider's name is also written through SecurityProviderName. In private
                // vault mode that saves user settings; otherwise it updates dataSourceSettings
                // only if settings exist.
                this.securityProvider = value;
                this.SecurityProviderName = value.Name;
            }
        }

        public string SecurityProviderName
        {
            get
            {
                // Outside private vault mode this reads the field, not the DataSourceSettings
                // property, so it returns null when no settings were assigned instead of using the
                // empty fallback.
                if (!this.DataSource.PrivateVaultMode)
                    return this.dataSourceSettings?.SecurityProviderName;

                // In private vault mode the name is chosen in this order: the default provider
                // name when private vault providers are unsupported, then the user's saved name,
                // then the data source's default.
                if (!this.DataSource.Security.IsPrivateVaultSecurityProviderSupported)
                    return DefaultSecurityProvider.ProviderName;

                string providerName = DataSourceService.UserSettings?.SecurityProviderName;
                if (string.IsNullOrEmpty(providerName))
                    return this.DataSource.DefaultPrivateVaultSecurityProvider;

                return providerName;
            }
            set
            {
                if (this.DataSource.PrivateVaultMode)
                {
                    // Without user settings the assignment is dropped silently. Otherwise the
                    // value is persisted at once.
                    if (DataSourceService.UserSettings is null)
                        return;

                    DataSourceService.UserSettings.SecurityProviderName = value;
                    DataSourceService.SaveUserSettings();
                    return;
                }

                if (this.dataSourceSettings is not null)
                    this.dataSourceSettings.SecurityProviderName = value;
            }
        }

        public string SecurityProviderSettings
        {
            get
            {
                // Non-private data sources return the value from the DataSourceSettings property,
                // which falls back to the shared empty object.
                if (!this.DataSource.PrivateVaultMode)
                    return this.DataSourceSettings.SecurityProviderSettings;

                if (!this.DataSource.Security.IsPrivateVaultSecurityProviderSupported)
                    return string.Empty;

                // Reading this in private vault mode has side effects. When the user has no saved
                // settings, a shared-password configuration built from the lowercased user info ID
                // is serialized and stored as the settings, the provider name is set to match, and
                // both are persisted, so later reads return the stored string. From then on
                // InitializePrivateVaultSecurityProvider does nothing, because it only acts while
                // those settings are blank.
                this.privateVaultSecurityProviderSettings = DataSourceService.UserSettings.SecurityProviderSettings;
                if (!string.IsNullOrWhiteSpace(this.privateVaultSecurityProviderSettings))
                    return this.privateVaultSecurityProviderSettings;

                this.privateVaultSecurityProviderSettings = SerializationManager.SaveObjectToString(new SharedPasswordSecurityProviderConfiguration(UserInfoID.ToLower(), false));
                DataSourceService.UserSettings.SecurityProviderSettings = this.privateVaultSecurityProviderSettings;
                DataSourceService.UserSettings.SecurityProviderName = SharedPasswordSecurityProvider.ProviderName;
                DataSourceService.SaveUserSettings();

                return this.privateVaultSecurityProviderSettings;
            }
        }

        /// <summary>
        /// Recomputed on each read from the lowercased user info ID, the same input the generated
        /// shared-password configuration above uses.
        /// </summary>
        private string PrivateVaultDefaultPassphrase => SharedPasswordSecurityProvider.PreparePassphrase(UserInfoID.ToLower());

        private string UserInfoID => SecurityManager.UserInfoIDValue;

        #endregion



        #region Methods

        /// <summary>
        /// Dropping the provider together with the settings makes SecurityProvider resolve again on
        /// its next read. Outside private vault mode, the name it resolves from is then null.
        /// </summary>
        public void ClearDataSourceSettings()
        {
            this.dataSourceSettings = null;
            this.securityProvider = null;
        }

        /// <summary>
        /// Returns null for any provider other than SharedPasswordSecurityProvider and for data
        /// sources that are not in private vault mode. Otherwise it wraps
        /// PrivateVaultDefaultPassphrase in a SecureString.
        /// </summary>
        public SecureString GetPassphrase(ISecurityProvider provider)
        {
            if (provider is not SharedPasswordSecurityProvider)
                return null;

            if (!this.DataSource.PrivateVaultMode)
                return null;

            return PrivateVaultDefaultPassphrase.ToSecureString();
        }

        /// <summary>
        /// Acts only for a private vault whose user has no saved provider settings. It then sets
        /// the cached provider field directly and leaves SecurityProviderName untouched.
        /// </summary>
        public void InitializePrivateVaultSecurityProvider()
        {
            if (!this.DataSource.PrivateVaultMode)
                return;

            if (!string.IsNullOrWhiteSpace(DataSourceService.UserSettings.SecurityProviderSettings))
                return;

            this.securityProvider = this.DataSource.CreateDefaultPrivateVaultSecurityProvider(PrivateVaultDefaultPassphrase);
        }

        /// <summary>
        /// The stopwatch label lists the chosen steps; with all defaults it reads "Engine.Clear -
        /// ClearInternalList - ClearTemplates - ClearRoot". The internal list and both group
        /// dictionaries are cleared on every call, and disposeInternalList is only passed on to
        /// Clear, not used to decide whether it runs.
        /// </summary>
        public void Reset(bool disposeInternalList = true, bool clearTemplates = true, bool clearRoot = true)
        {
            string message1 = disposeInternalList ? " - ClearInternalList" : string.Empty;
            string message2 = clearTemplates ? " - ClearTemplates" : string.Empty;
            string message3 = clearRoot ? " - ClearRoot" : string.Empty;
            using (DebugStopwatchManager.Create($"Engine.Clear{message1}{message2}{message3}"))
            {
                this.internalConnectionList.Clear(disposeInternalList);
                this.groupsDictionary.Clear();
                this.virtualGroupsDictionary.Clear();
                
                if (clearTemplates)
                    this.Templates.Clear();

                if (clearRoot)
                    this.ClearRoot();
            }
        }

        /// <summary>
        /// A connection marked private is saved to the private data destination; any other goes to
        /// the default one.
        /// </summary>
        public void SaveConnection(Connection connection)
        {
            ConnectionManager.SaveConnection(this.DataSource, connection, null, connection.IsPrivate ? ConnectionDataSourceDestination.PrivateSourceData : ConnectionDataSourceDestination.Default );
        }

        /// <summary>
        /// A private vault name combines data source ID and user info ID in the form
        /// "{ID}-{UserInfoID}", so each user gets a separate name. Otherwise the data source ID
        /// alone is used.
        /// </summary>
        public string SecurityProviderFileName()
        {
            if (this.DataSource.PrivateVaultMode)
                return $"{this.DataSource.ID}-{UserInfoID}";

            return this.DataSource.ID.ToString();
        }

        /// <summary>
        /// Does nothing unless the data source exists and is in private vault mode. Only top-level
        /// connections receive the data source's repository ID; children are only marked private,
        /// and only the ones not already private are touched.
        /// </summary>
        public void SetConnectionsPrivateVaultModeIfRequired()
        {
            if (this.DataSource is not null && this.DataSource.PrivateVaultMode)
            {

                foreach (var connection in this.InternalConnectionList.List)
                {
                    connection.RepositoryID = this.DataSource.RepositoryID;
                    connection.IsPrivate = true;
                    connection.Children?.Where(c => !c.IsPrivate).ForEach(c => c.IsPrivate = true);
                }
            }
        }

        /// <summary>
        /// Null or empty input gives Guid.Empty. Any other string must be in a valid GUID format,
        /// because the Guid(string) constructor throws FormatException otherwise.
        /// </summary>
        internal static Guid ToGuid(string repositoryID)
        {
            return !string.IsNullOrEmpty(repositoryID) ? new Guid(repositoryID) : Guid.Empty;
        }

        internal void SetDataSource(BaseConnectionDataSource dataSource)
        {
            this.weakDataSource = new WeakReference<BaseConnectionDataSource>(dataSource);
        }

        /// <summary>
        /// Search order: the root connection (only if one already exists, so the search never
        /// creates it), then the top-level connections in ConnectionsCache with their direct
        /// children, then this data source's private vault engine, then
        /// AutoOpenManager.LinkedConnections. The first match wins.
        /// </summary>
        public Connection FindConnection(Guid connectionId, string groupMain = null)
        {
            try
            {
                if (this.HasRootConnection && this.RootConnection.ID == connectionId)
                {
                    return this.RootConnection;
                }

                foreach (var connection in this.ConnectionsCache)
                {
                    if (connection is { })
                    {
                        if (connection.ID == connectionId)
                        {
                            // groupMain only narrows top-level matches. A top-level connection
                            // with the right ID but another GroupMain is skipped, while matches
                            // among children ignore groupMain.
                            if(groupMain == null || connection.GroupMain == groupMain)
                                return connection;
                        }

                        foreach (var subConnection in connection.Children)
                        {
                            if (subConnection is { } && subConnection.ID == connectionId)
                                return subConnection;
                        }
                    }
                }

                // Only a data source that supports a private vault and is not itself in private
                // vault mode passes the search on to its private vault engine, with the same
                // groupMain.
                if (PrivateConnectionManager.IsSupported(this.DataSource) && !this.DataSource.PrivateVaultMode)
                {
                    //If the current datasource has a private vault we need to look into it
                    var privateVault = EngineCurrencyManager.GetPrivateVaultEngineFromDataSource(this.DataSource);
                    var privateVaultConnection = privateVault?.FindConnection(connectionId, groupMain);
                    if (privateVaultConnection != null) return privateVaultConnection;
                }

                if (AutoOpenManager.LinkedConnections is { } )
                {
                    foreach (Connection connection in AutoOpenManager.LinkedConnections)
                    {
                        if (connection is { })
                        {
                            if (connection.ID == connectionId)
                                return connection;

                            foreach (var subConnection in connection.Children)
                            {
                                if (subConnection is { } && subConnection.ID == connectionId)
                                    return subConnection;
                            }
                        }
                    }
                }
                return null;
            }
            catch (NullReferenceException exception)
            {
                // Only NullReferenceException is caught here; other exceptions reach the caller.
                LogManager.LogDebug(exception);
                return null;
            }
        }

        public Connection FindConnection(Guid? connectionId)
        {
            // A null ID returns null without searching.
            return connectionId == null ? null : this.FindConnection(connectionId.Value);
        }

        public Connection FindConnection(string connectionId)
        {
            // A string that does not parse as a GUID returns null instead of throwing.
            return Guid.TryParse(connectionId, out Guid guid) ? this.FindConnection(guid) : null;
        }

        /// <summary>
        /// With allowNull false, the method returns null only after a caught exception. A null name
        /// yields the lazily created NullGroupConnection, and an unknown name yields a virtual
        /// group.
        /// </summary>
        public Connection FindConnectionGroup(string groupName, bool allowNull = true)
        {
            try
            {
                if (groupName == null)
                    return allowNull ? null : this.NullGroupConnection ?? (this.NullGroupConnection = ConnectionManager.CreateVirtualGroupConnection(null));

                // The weak-reference cache is checked first, then the list's GroupsCached map. A
                // hit from the map is stored back into the cache for the next call.
                Connection connection = GetConnectionGroupThreadSafe(this.GroupsDictionary, groupName);

                if (connection is not null)
                    return connection;

                Dictionary<string, Connection> connectionGroups;
                try
                {
                    connectionGroups = this.InternalConnectionList.GroupsCached;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                    return null;
                }


                if (connectionGroups.ContainsKey(groupName))
                    connection = connectionGroups[groupName];

                if (connection is not null)
                {
                    SetConnectionThreadSafe(this.GroupsDictionary, groupName, connection);
                    return connection;
                }

                return allowNull ? null : this.GetVirtualGroupConnection(groupName);
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception);
                return null;
            }
        }

        public Connection[] FindConnectionGroups(string groupName)
        {
            try
            {
                // Matches GroupMain exactly, unlike FindConnectionsInGroup, which also includes
                // subgroups. A null groupName matches groups whose GroupMain is null.
                var connectionsList = ConnectionsCache;
                if (ArrayUtils.IsNullOrEmpty(connectionsList))
                    return new Connection[] { };

                var connections = new List<Connection>();
                foreach (var connection in connectionsList)
                {
                    if (connection is { ConnectionType: ConnectionType.Group } && connection.GroupMain == groupName)
                    {
                        connections.Add(connection);
                    }
                }

                return connections.ToArray();
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception);
                return new Connection[] { };
            }
        }

        public Connection FindConnectionParent(Connection item)
        {
            // First tries a fresh lookup by item.Parent's ID. If that fails, it scans the direct
            // children of every top-level connection and returns the first parent holding the
            // item's ID; a private item is scanned in the private vault engine's cache.
            if (item?.Parent is null)
                return null;

            var parent = this.FindConnection(item.Parent.ID); //in case the cache is wrong

            if(parent is not null)
                return parent;

            var connections = item.IsPrivate ? PrivateConnectionManager.Engine.ConnectionsCache : this.ConnectionsCache;
            if (connections is null)
                return null;

            foreach (var connection in connections.Where(c => c is { HasChildren: true }).ToArray())
            {
                foreach (var subConnection in connection.Children)
                {
                    if (subConnection is not null && subConnection.ID == item.ID)
                        return connection;
                }
            }

            return null;
        }


        /// <summary>
        /// Maps each ConnectionContent value to the matching view. GlobalTemplates and Sync come
        /// from TemplateService and SyncTypeService rather than this engine. Host maps to Computers
        /// (top-level Host type), while AnyComputers maps to Hosts. Unknown values give an empty
        /// array.
        /// </summary>
        public Connection[] FindConnections(ConnectionContent connectionContent)
        {
            switch (connectionContent)
            {
                case ConnectionContent.Connections:
                    return this.Connections;

                case ConnectionContent.Sessions:
                    return this.Sessions;

                case ConnectionContent.GlobalTemplates:
                    return TemplateService.LocalTemplates.ToArray();

                case ConnectionContent.Templates:
                    return this.Templates.ToArray();

                case ConnectionContent.Credential:
                    return this.Credentials;

                case ConnectionContent.CredentialsDataEntries:
                    return this.CredentialsAndCredentialDataEntries;

                case ConnectionContent.CredentialsAndSubs:
                    return this.CredentialsWithSubConnections;

                case ConnectionContent.CredentialConnectionString:
                    return this.ConnectionStrings;

                case ConnectionContent.VPN:
                    return this.VPNs;

                case ConnectionContent.Group:
                    return this.Groups;

                case ConnectionContent.SessionTool:
                    return this.SessionTools;

                case ConnectionContent.ApplicationTool:
                    return this.ApplicationTools;

                case ConnectionContent.Contact:
                    return this.Contacts;

                case ConnectionContent.DataEntry:
                    return this.DataEntries;

                case ConnectionContent.Host:
                    return this.Computers;

                case ConnectionContent.MacroOrScriptOnly:
                    return this.MacroOrScriptOnly;

                case ConnectionContent.Macro:
                    return this.Macros;

                case ConnectionContent.Document:
                    return this.Documents;

                case ConnectionContent.Phonebook:
                    return this.Phonebooks;

                case ConnectionContent.Sync:
                    return SyncTypeService.SyncConnections.ToArray();

                case ConnectionContent.MacroScriptTools:
                    return this.MacroScriptTools;

                case ConnectionContent.AnyComputers:
                    return this.Hosts;
                default:
                    return Array.Empty<Connection>();
            }
        }

        public Connection[] FindConnectionsInGroup(string groupName)
        {
            try
            {
                var connections = ConnectionsCache;
                if (ArrayUtils.IsNullOrEmpty(connections))
                    return new Connection[] { };

                // A null or empty group name returns the whole cached array unfiltered, including
                // any null entries.
                if (string.IsNullOrEmpty(groupName))
                    return connections;

                // The backslash suffix keeps sibling names apart: for "Servers", both "Servers"
                // and "Servers\Web" match but "ServersOld" does not. Both tests are
                // case-sensitive.
                return connections.Where(c => c?.GroupMain != null && (c.GroupMain == groupName || c.GroupMain.StartsWith(groupName + "\\"))).ToArray();
            }
            catch (Exception exception)
            {
                // Unlike the other lookups, failures here go to the silent error log instead of
                // the debug log.
                LogManager.LogSilentErrorWithoutErrorHandling(exception);
                return Array.Empty<Connection>();
            }
        }


        /// <summary>
        /// Scans PrivateConnectionManager.Connections first, then this engine's sorted Connections,
        /// testing each connection and each of its direct children. IsLinkedConnection appends its
        /// matches to the shared list.
        /// </summary>
        public LinkedConnectionInfo[] FindLinkedConnections(Connection connection)
        {
            if (connection is null)
                return new LinkedConnectionInfo[] { };

            var connectionInfoList = new List<LinkedConnectionInfo>();

            foreach (var c in PrivateConnectionManager.Connections)
            {
                IsLinkedConnection(connection, c, connectionInfoList);
                foreach (var subConnection in c.Children)
                {
                    IsLinkedConnection(connection, subConnection, connectionInfoList);
                }
            }

            foreach (var c in Connections)
            {
                IsLinkedConnection(connection, c, connectionInfoList);
                foreach (var subConnection in c.Children)
                {
                    IsLinkedConnection(connection, subConnection, connectionInfoList);
                }
            }

            return connectionInfoList.ToArray();
        }

        public Connection FindParent(Connection connection, bool followGroup = false)
        {
            if (connection is null)
                return null;

            // A group has no parent connection of its own. Without followGroup the result is null;
            // with it, the answer is taken from the inherited-group chain.
            if (connection.ConnectionType == ConnectionType.Group)
            {
                if (!followGroup)
                    return null;

                Connection[] connections = GroupConnectionTypeManager.GetInheritedGroups(connection);
                if (!ArrayUtils.IsNullOrEmpty(connections))
                {
                    // The array is reversed and its first element skipped. Example: inherited
                    // groups [A, B, C] become [C, B, A], and B is returned; a single-element array
                    // gives null.
                    return connections.Reverse().Skip(1).FirstOrDefault();
                }
                return null;
            }

            // For other connections the Parent property wins. Otherwise the ParentsCached map,
            // keyed by connection ID, is consulted.
            if (connection.Parent is not null)
                return connection.Parent;

            var parents = this.Parents;
            if (parents is null || parents.IsEmpty())
                return null;

            //Find the direct parent
            if (parents.ContainsKey(connection.ID))
                return parents[connection.ID];

            return null;
        }

        /// <summary>
        /// Drops the last backslash-separated segment: "A\B\C" splits into A, B, C, and A, B are
        /// passed to StringUtils.Concat with a backslash separator. A single segment such as "A"
        /// yields an empty string, and null or empty input is returned unchanged. The split
        /// discards empty segments, so "A\\B" counts as two segments.
        /// </summary>
        public string FindParentGroup(string currentGroup)
        {
            if (string.IsNullOrEmpty(currentGroup))
                return currentGroup;

            string[] groups = currentGroup.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
            if (groups.Length < 2)
                return string.Empty;

            var list = new List<string>(groups);
            list.RemoveAt(list.Count - 1);
            return StringUtils.Concat(list.ToArray(), "\\");
        }

        public Connection[] FindVPNLinkedConnections(Connection connection)
        {
            // Returns every connection, children included, whose existing-session ID or either VPN
            // link ID equals this connection's ID as a string.
            return connection is null ? Array.Empty<Connection>() : ConnectionWithSubConnections.Where(c => c.VPN.ExistingSessionID == connection.ID.ToString() || c.VPN.VPNLinkWindowsID == connection.ID.ToString() || c.VPN.VPNLinkMacID == connection.ID.ToString()).ToArray();
        }

        /// <param name="connection">connection for which we want to get the inherited groups</param>
        /// <param name="includeParent">include the parent in the list</param>
        /// <returns>an array of parent groups</returns>
        public Connection[] GetInheritedGroups(Connection connection, bool includeParent)
        {
            if (connection is null)
                return Array.Empty<Connection>();

            var connections = new List<Connection>();

            // The root is added first only when it already exists (HasRootConnection does not
            // create it) and the connection is not private.
            if (!connection.IsPrivate && this.HasRootConnection)
            {
                connections.Add(this.RootConnection);
            }

            Connection parent = null;
            string groupMain = string.Empty;

            // With includeParent, the connection is replaced by its parent when one is found, and
            // the groups come from that connection's GroupMain. Without it, only a child uses its
            // parent's GroupMain; any other connection leaves groupMain empty.
            if (includeParent)
            {
                parent = this.FindConnectionParent(connection);
                if (parent is not null)
                    connection = parent;

                groupMain = connection.GroupMain;
            }
            else if (connection.IsChild)
            {
                parent = this.FindConnectionParent(connection);
                if (parent is not null)
                    groupMain = parent.GroupMain;
            }

            var groupConnections = GroupConnectionManager.SplitInGroupConnections(this, groupMain, false, false);
            connections.AddRange(groupConnections);

            // The parent goes last, so the result reads root, then the groups from
            // SplitInGroupConnections, then the parent.
            if (parent is not null & includeParent)
                connections.Add(parent);

            return connections.ToArray();
        }

        public Connection[] GetSecureConnectionGroups()
        {
            // Checks top-level cached connections only.
            return this.ConnectionsCache.Where(c => c.IsSecureGroup).ToArray();
        }

        /// <summary>
        /// Reuses a living virtual group for the name; otherwise it creates one and caches it
        /// weakly. After that one is collected, the next call makes a new instance, so callers can
        /// see different objects for the same name over time.
        /// </summary>
        public Connection GetVirtualGroupConnection(string groupName)
        {            
            Connection connection = GetConnectionGroupThreadSafe(this.VirtualGroupsDictionary, groupName);
            if (connection is not null)
                return connection;

            connection = ConnectionManager.CreateVirtualGroupConnection(groupName);
            SetConnectionThreadSafe(this.VirtualGroupsDictionary, groupName, connection);

            return connection;
        }

        /// <summary>
        /// Returns null for a null dictionary or name. A dead weak reference is removed while the
        /// lock is held, so stale names do not pile up on reads.
        /// </summary>
        private static Connection GetConnectionGroupThreadSafe(Dictionary<string, WeakReference> dictionary, string groupName)
        {
            if (dictionary is null || groupName is null)
                return null;

            lock (dictionary)
            {
                try
                {
                    if (dictionary.TryGetValue(groupName, out WeakReference reference))
                    {
                        if (reference is not null && reference.IsAlive)
                            return reference.Target as Connection;

                        // Reached only when the entry is null or no longer alive.
                        dictionary.Remove(groupName);
                    }
                }
                catch (KeyNotFoundException) { /* ignore */ }
            }

            return null;
        }

        /// <summary>
        /// Appends at most one entry per call. A token environment-variable credential override
        /// that points at the original connection is reported as ConnectionOverride and ends the
        /// check; otherwise a match in any of the base ID properties gives BaseProperty. IDs are
        /// compared as strings against ID.ToString(), so a stored ID written in another GUID text
        /// format would not match.
        /// </summary>
        private static void IsLinkedConnection(Connection originalConnection, Connection linkedConnection, List<LinkedConnectionInfo> connectionInfoList)
        {
            if (originalConnection is null || linkedConnection is null || connectionInfoList is null)
                return;
            
            // ConnectionOverrideManager
            if (ConnectionOverrideManager.HasCredentialsOverride(linkedConnection, OverrideMode.TokenEnvironmentVariable))
            {
                if (ConnectionOverrideManager.GetConnectionOverride(linkedConnection, OverrideMode.TokenEnvironmentVariable).CredentialConnectionID == originalConnection.ID.ToString() || ConnectionOverrideManager.GetConnectionOverride(linkedConnection, OverrideMode.TokenEnvironmentVariable).PersonalCredentialConnectionID == originalConnection.ID.ToString())

                {
                    connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.ConnectionOverride));
                    return;
                }
            }

            // Credential
            if (linkedConnection.CredentialConnectionID == originalConnection.ID.ToString()
                // SessionTool
                || linkedConnection.Tools.CredentialConnectionID == originalConnection.ID.ToString()
                || linkedConnection.Tools.IntelAMTCredentialConnectionID == originalConnection.ID.ToString()
                || linkedConnection.Tools.IntelAMTKVMCredentialConnectionID == originalConnection.ID.ToString()
                || linkedConnection.Tools.ILOCredentials.CredentialConnectionID == originalConnection.ID.ToString()
                || linkedConnection.Tools.SpiceworksCredentials.CredentialConnectionID == originalConnection.ID.ToString()
                // Terminal
                || linkedConnection.PrivateKeyConnectionID == originalConnection.ID.ToString()
                // Meta
                || linkedConnection.MetaInformation.ContactLinkID == originalConnection.ID.ToString()
                || linkedConnection.PersonalConnectionID == originalConnection.ID.ToString()
                )
            {
                connectionInfoList.Add(new LinkedConnectionInfo(linkedConnection, LinkedConnectionInfoOrigin.BaseProperty));
                return;
            }
        }

        /// <summary>
        /// Replaces any existing entry for the name while holding the dictionary lock. A null
        /// dictionary or name makes the call do nothing. The stored WeakReference does not keep the
        /// connection alive.
        /// </summary>
        private static void SetConnectionThreadSafe(Dictionary<string, WeakReference> dictionary, string groupName, Connection connection)
        {
            if (dictionary is null || groupName is null)
                return;

            lock (dictionary)
            {
                if (dictionary.ContainsKey(groupName))
                    dictionary.Remove(groupName);

                dictionary.Add(groupName, new WeakReference(connection));
            }
        }

        #endregion

        #region Connection Root

        /// <summary>
        /// Reads the field directly, so unlike RootConnection it never creates a root. It is true
        /// when the root links a credential or carries its own user name or password.
        /// </summary>
        public bool HasCredentialRoot
        {
            get
            {
                if (this.rootConnection is null)
                    return false;

                return !string.IsNullOrEmpty(this.rootConnection.CredentialConnectionID)
                      || !string.IsNullOrEmpty(this.rootConnection.Root.UserName)
                      || !string.IsNullOrEmpty(this.rootConnection.Root.Password);
            }
        }

        public bool HasRootConnection
        {
            get { return this.rootConnection is not null; }
        }

        /// <summary>
        /// Reading can create the root through EnsureRootConnectionExists, and can still return
        /// null when that method exits early.
        /// </summary>
        public Connection RootConnection
        {
            get
            {
                this.EnsureRootConnectionExists();
                return rootConnection;
            }
            set
            {
                // Assigning the same instance is ignored, and any non-null value that is not of
                // type Root is silently rejected; null is accepted and clears the root. An
                // accepted assignment also clears isNew, so the next SaveRoot updates the root
                // instead of adding it.
                if (value == this.rootConnection)
                    return;

                if (value is not null && value.ConnectionType != ConnectionType.Root)
                    return;

                this.isNew = false;
                lock (rootConnectionLock)
                {
                    this.rootConnection = value;
                }
            }
        }

        /// <summary>
        /// Creates a fresh root, passing RepositoryID.ToGuid() in private vault mode and null
        /// otherwise, and marks it as new so that SaveRoot adds it.
        /// </summary>
        public void InitRootConnection()
        {
            lock (rootConnectionLock)
            {
                isNew = true;
                this.rootConnection = Connection.CreateRoot(this.DataSource.PrivateVaultMode ? RepositoryID.ToGuid() : null);
            }
        }

        /// <summary>
        /// Stores a copy rather than the caller's object, so later edits to the argument do not
        /// reach the engine. An empty repository ID is replaced with the default one before the
        /// copy is added or saved.
        /// </summary>
        public void SaveRoot(Connection connection)
        {
            lock (rootConnectionLock)
            {
                this.rootConnection = connection.Copy();
                if (string.IsNullOrEmpty(this.rootConnection.RepositoryID))
                {
                    this.rootConnection.RepositoryID = ConnectionDefinitionManager.DefaultRepositoryID.ToString();
                }
                if (this.isNew)
                {
                    ConnectionManager.AddConnection(this.DataSource, this.rootConnection, false, false, false);
                    this.isNew = false;
                }
                else
                {
                    ConnectionManager.SaveConnection(this.DataSource, this.rootConnection, null, ConnectionDataSourceDestination.Default);
                }
            }
        }

        /// <summary>
        /// Does nothing when a root exists or no data source can be found. Data sources with
        /// dynamic root creation get a new root straight away. Others need a logged-in session: a
        /// private vault that supports root creation gets a private root stamped with this engine's
        /// repository ID; otherwise a development computer throws RootException, and anywhere else
        /// the empty root is logged and a new root is still created below.
        /// </summary>
        public void EnsureRootConnectionExists()
        {
            if (this.rootConnection is not null)
                return;

            if (this.DataSource is null)
                return;

            if (!this.DataSource.SupportDynamicRootCreation)
            {
                if (!this.DataSource.IsLogged)
                    return;

                if (this.DataSource.SupportPrivateVaultRootCreation && this.DataSource.PrivateVaultMode)
                {
                    InitRootConnection();
                    // The getter can be used here because InitRootConnection has just set the
                    // field, so it returns without calling this method again.
                    RootConnection.RepositoryID = RepositoryID;
                    RootConnection.IsPrivate = true;
                    return;
                }

                if (SystemManager.IsDevelopmentComputer)
                    throw new RootException("Root is empty!");

                LogManager.LogDebug("Root is empty!");
            }

            this.InitRootConnection();


        }

        /// <summary>
        /// Called by Reset when clearRoot is true. The next RootConnection read rebuilds the root
        /// through EnsureRootConnectionExists.
        /// </summary>
        protected void ClearRoot()
        {
            lock (rootConnectionLock)
            {
                this.rootConnection = null;
            }
        }

        #endregion

    }
}
