/*
 * Acts as a serializable data source whose entries live in a remote hub. Almost every operation is
 * delegated to DaldevelHubDataSourceManager, keyed by this data source's ID. Login reads the hub's
 * server configuration and hands it to HubWebAuthentication; IsLogged then reflects whether the
 * manager holds both a key and a client for this ID. GetConnections chooses the vault, downloads
 * its entries and records the system id and vault tick as cache ID and version, which
 * HasSecurityChanged and HasSessionChanged later send back to the hub. Most hub calls route
 * ApiException to HandleApiException, and most resolve and save methods return early while
 * offline.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("RemoteDesktopManager.Core.XmlSerializers")]
    public class HubConnectionDataSource : BaseConnectionDataSource, ICloudDataSource, IHubApiExceptionHandler
    {
        public HubConnectionDataSource()
        {
            // 600 is the value ShouldSerializeAutoRefreshInterval treats as the default, so an
            // unchanged interval is not written out.
            AutoRefreshInterval = 600;
            PromptForMasterKeyPassword = true;
            UseDefaultDaldevelOnlineCredentials = IsDefaultDaldevelOnlineCredentialsSupported;
            WebAuthentication = new HubWebAuthentication(this);
        }

        public bool IsDefaultDaldevelOnlineCredentialsSupported => true;

        public override bool AllowCustomImageDefaultValue => false;

        public override bool CachingEnabled => true;

        [XmlIgnore]
        public Guid ConnectionCacheIDAsGuid => ConnectionCacheID.ToGuid();

        /// <summary>
        /// Reads the first eight bytes of ConnectionCacheVersion, which GetConnections fills with
        /// BitConverter.GetBytes of the vault tick. The round trip therefore gives back that tick,
        /// and BitConverter throws if the array holds fewer than eight bytes.
        /// </summary>
        [XmlIgnore]
        public long ConnectionCacheVersionAsLong
        {
            get
            {
                return BitConverter.ToInt64(ConnectionCacheVersion, 0);
            }
        }

        public override DataSourceCategory DataSourceCategory
        {
            get
            {
                return DataSourceCategory.Cloud;
            }
        }

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.Hub;
            }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get
            {
                return DataSourceUsage.Sessions;
            }
        }

        public override bool ForceSecureFieldsWhenAvailable => true;

        public string HubContextJson { get; set; }

        public string HubHost { get; set; }

        public override bool IsAdvancedDataSource => true;

        public override bool IsCustomOffline
        {
            get
            {
                return false;
            }
        }

        public override bool IsCustomOfflineModeAvailable
        {
            get
            {
                return false;
            }
        }

        public override bool IsDataSourceSettingsSupported
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Both a hub key and a hub client must be registered for this ID; either one alone does
        /// not count as logged in.
        /// </summary>
        public override bool IsLogged
        {
            get
            {
                return DaldevelHubDataSourceManager.HasHubKey(ID) && DaldevelHubDataSourceManager.HasClient(ID);
            }
        }

        public string LucidEncryptionContextJson { get; set; }

        public override bool MustResolveSensitiveProperties => true;

        [DefaultValue(true)]
        public bool PromptForMasterKeyPassword { get; set; }

        public bool RequiresCloudAuthentication => false;

        public string SafeMasterKeyPassword { get; set; }

        public string Server { get { return DefaultServer; } }

        public const string DefaultServer = "https://cloud.vendor.example";

        public string ServerVersion { get; set; }

        public override bool SupportBackup => false;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportIntelligentCaching => true;

        public override bool SupportLogOff
        {
            get
            {
                return true;
            }
        }

        public override bool SupportOfflineMode
        {
            get
            {
                return true;
            }
        }

        public override bool SupportReports => false;

        public override string SvgName
        {
            get
            {
                return SvgNames.Hub;
            }
        }

        public override string TypeName
        {
            get
            {
                return BusinessResources.DataSourceType_Hub;
            }
        }

        [DefaultValue(true)]
        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        public string UserName { get; set; }

        public Guid UserVaultId { get; set; }

        [XmlIgnore]
        public HubWebAuthentication WebAuthentication { get; private set; }

        protected override OfflineMode OfflineModeOverride
        {
            get
            {
                return OfflineMode.NotAvailable;
            }
        }

        /// <summary>
        /// Values flow from this instance into the dataSource argument, after the base class has
        /// copied its shared fields. Only a HubConnectionDataSource target receives the
        /// hub-specific ones.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (dataSource is HubConnectionDataSource hubConnectionDataSource)
            {
                hubConnectionDataSource.UseDefaultDaldevelOnlineCredentials = UseDefaultDaldevelOnlineCredentials;
                hubConnectionDataSource.UserName = UserName;
                hubConnectionDataSource.HubHost = HubHost;
                hubConnectionDataSource.AlwaysAskForPassword = AlwaysAskForPassword;
                hubConnectionDataSource.LucidEncryptionContextJson = LucidEncryptionContextJson;
                hubConnectionDataSource.HubContextJson = HubContextJson;
                hubConnectionDataSource.UserVaultId = UserVaultId;
            }
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            UserName = string.Empty;
        }

        public override BaseConnectionDataSource CreatePrivateVaultDataSource()
        {
            // The created instance is also kept in PrivateVaultDataSource before it is returned.
            PrivateVaultDataSource = new HubPrivateConnectionDataSource(this);
            return PrivateVaultDataSource;
        }

        public override bool DeleteConnection(Connection connection)
        {
            // Offline deletions are refused rather than queued.
            if (IsOffline)
            {
                return false;
            }
            
            // Entries in a virtual group are reported as deleted without any call to the hub.
            if (connection.GroupDetails.IsVirtual)
            {
                return true;
            }

            try
            {
                // RepositoryID must hold a GUID string. A FormatException from Guid.Parse is not
                // an ApiException, so it is not handled here.
                var vaultId = Guid.Parse(connection.RepositoryID);
                if (!connection.SharedTemplate)
                {
                    return DaldevelHubDataSourceManager.DeleteConnection(ID, vaultId, connection.ID);
                }

                // Shared templates are first deleted as templates. Because of the short-circuit
                // ||, the entry is deleted as an ordinary vault entry only when the template
                // deletion returns false.
                return DaldevelHubDataSourceManager.DeleteTemplate(ID, connection.ID) ||
                    DaldevelHubDataSourceManager.DeleteConnection(ID, vaultId, connection.ID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public override void DeletePasswordTemplate(PasswordConfiguration template)
        {
            var dataSourceId = ID;
            var templateId = Guid.Parse(template.ID);

            try
            {
                DaldevelHubDataSourceManager.DeletePasswordTemplate(dataSourceId, templateId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override void DisableDataSourcePassword()
        {
            base.DisableDataSourcePassword();
            // Once the data source password is disabled, the stored master key password is cleared
            // and the user will be prompted again.
            PromptForMasterKeyPassword = true;
            SafeMasterKeyPassword = string.Empty;
        }

        public override string GetConnectionCacheID()
        {
            return connectionCacheId;
        }

        /// <summary>
        /// Hub calls below run whether or not this login succeeds.
        /// </summary>
        public override Connection[] GetConnections()
        {
            if (!IsLogged)
            {
                Login();
            }

            // A refresh is forced when the repository list is empty, so the lookup below has
            // something to search.
            if (RepositoryManager.Repositories.Length == 0)
            {
                RepositoryManager.Refresh(true);
            }

            try
            {
                // An empty ID or the default-repository marker is replaced by the hub's default
                // vault ID. That ID can be null if the hub returns no default vault.
                if (IsDefaultRepository(RepositoryID))
                {
                    RepositoryID = DaldevelHubDataSourceManager.GetDefaultRepository(ID)?.ID.ToString();
                }

                // The cached repository list is searched first, and the hub's default vault is the
                // fallback.
                Repository = RepositoryManager.Repositories.FirstOrDefault(r => r.ID == RepositoryID.ToGuid()) ??
                    DaldevelHubDataSourceManager.GetDefaultRepository(ID);

                // With no vault found: if repositories are unsupported the method returns null.
                // Otherwise, after a refresh, the None repository is used only when it is the sole
                // entry; any other result returns null.
                if (Repository == null)
                {
                    if (!Security.IsRepositorySupported)
                    {
                        return null;
                    }

                    RepositoryManager.Refresh(true);

                    var repositories = RepositoryManager.Repositories;
                    if (repositories.Length == 1 && repositories[0].ID == RepositoryManager.NoneRepositoryID)
                    {
                        Repository = RepositoryManager.GetNoneRepository();
                    }
                    else
                    {
                        return null;
                    }
                }

                RepositoryID = Repository.ID.ToString();

                // The None repository yields a single placeholder root connection and skips the
                // hub download entirely.
                if (string.Equals(RepositoryID, RepositoryManager.NoneRepositoryID.ToString()))
                {
                    return new[]
                    {
                        RootConnectionManager.CreateNoneRootConnection()
                    };
                }

                UIManager.ShowWaitProgress(MsgResources.Loading);

                // The previous cache ID and version are sent along. A 304 status from this call is
                // turned into an empty array in the catch below.
                var connections = DaldevelHubDataSourceManager.GetConnections(ID, Repository.ID, ConnectionCacheIDAsGuid, ConnectionCacheVersionAsLong);

                var cachedTransactionState = DaldevelHubDataSourceManager.GetCachedTransactionStates(ID);
                // The system transaction id becomes the cache ID that HasSecurityChanged later
                // compares.
                ConnectionCacheID = cachedTransactionState.System.Id.ToString();

                // The tick defaults to 1 when this vault has no cached transaction state. It is
                // then clamped to at least 1, so a tick of 0 or -5 is stored as 1, and a tick of
                // 42 is stored as the eight bytes of 42.
                var tick = cachedTransactionState.Vaults.ContainsKey(RepositoryID) ? 
                    ((HubTransactionState)cachedTransactionState.Vaults[RepositoryID]).Tick : 
                    1;

                ConnectionCacheVersion = BitConverter.GetBytes(tick > 0 ? tick : 1L);

                // The in-memory connection list is emptied before the freshly downloaded entries
                // are returned.
                Engine.InternalConnectionList.Clear(true);

                return connections;
            }
            catch (ApiException e)
            {
                // 304 means nothing changed since the sent cache version, so an empty array is
                // returned and no error is shown.
                if (e.StatusCode == 304)
                {
                    return Array.Empty<Connection>();
                }

                HandleApiException(e);
                return null;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns that happen before
                // ShowWaitProgress was called.
                UIManager.HideWaitProgress();
            }
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            if (!IsLogged)
            {
                Login();

                // Login can return without logging in, for example when it switches to offline;
                // that case is reported here as a cancellation.
                if (!IsLogged)
                {
                    throw new UserCancelConnectionException();
                }
            }

            if (IsOffline)
            {
                return OfflineManager.GetDataSourceSettings(Engine);
            }

            // These empty defaults are what the settings are built from if one of the hub calls
            // below throws ApiException, so a settings object is still returned.
            var serverConfiguration = new ServerConfiguration();
            var systemSettingsModel = new SystemSettings();
            IEnumerable<PasswordConfiguration> passwordTemplates = new List<PasswordConfiguration>();
            // This call sits outside the try, so an ApiException from it propagates to the caller
            // instead of reaching HandleApiException.
            var authenticatedUser = DaldevelHubDataSourceManager.GetAuthenticatedUser(ID);
            UserVaultId = authenticatedUser.VaultId;

            try
            {
                serverConfiguration = DaldevelHubDataSourceManager.GetServerConfiguration(ID);
                systemSettingsModel = DaldevelHubDataSourceManager.GetSystemSettings(this);
                passwordTemplates = DaldevelHubDataSourceManager.GetPasswordTemplates(ID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }

            var settings = new DataSourceSettings
            {
                DBID = systemSettingsModel.Id.ToString(),
                PasswordConfigurationTemplates = passwordTemplates.ToList(),
                DefaultPasswordTemplate = systemSettingsModel.PasswordTemplateId.HasValue ? systemSettingsModel.PasswordTemplateId.Value.ToString() : null,
                PasswordComplexityUsage = GetPasswordComplexityUsage(systemSettingsModel),
                AllowOfflineMode = true,
                AllowSubConnection = DefaultBoolean.Inherit,
                DisablePrivateVault = !systemSettingsModel.AllowUserVault,
                AllowVirtualGroups = false,
                CheckMinimalVersion = true,
                CheckMaximalVersion = true,
                RDMMinimalVersion = serverConfiguration.Integration?.MinimalRDMVersion,
                RDMMaximalVersion = serverConfiguration.Integration?.MaximalRDMVersion,
                Permissions = new[]
                {
                    new DataSourcePermission
                    {
                        // Each permission is forced to allow or to deny from the user's system
                        // permission flags; neither is ever left to inherit.
                        Right = SecurityRoleDataSourceRight.ManageEntryTemplates,
                        Override = authenticatedUser.SystemPermission.ManageEntryTemplates ? SecurityRoleOverride.ForceAllow : SecurityRoleOverride.ForceDeny
                    },
                    new DataSourcePermission
                    {
                        Right = SecurityRoleDataSourceRight.ManagePasswordTemplates,
                        Override = authenticatedUser.SystemPermission.ManagePasswordTemplates ? SecurityRoleOverride.ForceAllow : SecurityRoleOverride.ForceDeny
                    }
                }
            };

            return settings;
        }

        /// <summary>
        /// A 401 logs off but keeps the stored credentials, since resetCredentials is false; any
        /// other status is shown to the user as an error message.
        /// </summary>
        public void HandleApiException(ApiException e)
        {
            if (e.StatusCode == 401)
            {
                Logoff(false);
            }
            else
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnErrorOccuredX, e.Message));
            }
        }

        public override bool HasSecurityChanged()
        {
            return HasSecurityChanged(ID, ConnectionCacheID.ToGuid());
        }

        public bool HasSecurityChanged(Guid dataSourceID, Guid cacheID)
        {
            // Offline or logged-out states report no change without contacting the hub. The same
            // rule applies in HasSessionChanged.
            if (IsOffline)
            {
                return false;
            }

            if (!IsLogged)
            {
                return false;
            }

            try
            {
                UIManager.ShowWaitProgress(MsgResources.Validating);
                return DaldevelHubDataSourceManager.HasSystemChanged(dataSourceID, cacheID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return false;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        public override bool HasSessionChanged()
        {
            // Having no repository counts as a change, so callers will reload.
            return Repository == null || HasSessionChanged(ID, Repository.ID, ConnectionCacheVersion);
        }

        public bool HasSessionChanged(Guid dataSourceID, Guid repositoryID, byte[] cacheVersion)
        {
            if (IsOffline)
            {
                return false;
            }

            if (!IsLogged)
            {
                return false;
            }

            Guid none = Guid.Empty;
            // The empty GUID is always reported as changed, before any hub call.
            if (none.Equals(repositoryID))
            {
                return true;
            }

            try
            {
                UIManager.ShowWaitProgress(MsgResources.Validating);
                // Decodes the tick that GetConnections stored, so the hub compares against the
                // version last downloaded.
                var tick = BitConverter.ToInt64(cacheVersion, 0);
                return DaldevelHubDataSourceManager.HasVaultChanged(dataSourceID, repositoryID, tick);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return false;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        public bool IsSupportedSince(string version)
        {
            // Returns false when ServerVersion is empty. Otherwise the comparison uses
            // System.Version: a ServerVersion of "2.1" against "2.0.5" compares minor 1 > 0 and
            // returns true. A malformed string makes the Version constructor throw.
            return !string.IsNullOrEmpty(ServerVersion) && new Version(ServerVersion) >= new Version(version);
        }

        public override void Login()
        {
            if (IsLogged)
            {
                return;
            }

            if (IsOffline)
            {
                return;
            }

            try
            {
                // A separate HubClient on HubHost is created only to read the server configuration
                // that WebAuthentication.Login needs.
                var httpClient = new HttpClient();
                var hubClient = new HubClient(HubHost, httpClient);
                var serverConfiguration = hubClient.GetServerConfiguration();

                WebAuthentication.Login(serverConfiguration);
            }
            catch (Exception e)
            {
                // A user cancellation is rethrown so callers can abort. For any other error the
                // user is offered offline mode; declining leaves the source logged out without
                // throwing.
                if (ErrorManager.IsException<UserCancelConnectionException>(e))
                {
                    throw;
                }

                if (UIManager.ShowGoOfflinePrompt(this, e, e.Message))
                {
                    OfflineManager.GoOffline(Engine);
                }
            }
        }

        public override void Logoff(bool resetCredentials = true)
        {
            // The base logoff runs first, then the web authentication state is cleared, then the
            // manager's key and client for this ID are dropped.
            base.Logoff(resetCredentials);

            WebAuthentication.Logoff();
            DaldevelHubDataSourceManager.LogOff(ID);
        }

        /// <summary>
        /// When offline, or when the hub call throws ApiException, the input is returned unchanged.
        /// ResolveSensitive and both string ResolveSensitiveOrPassword overloads follow the same
        /// rule.
        /// </summary>
        public override string ResolvePassword(string password)
        {
            if (IsOffline)
            {
                return password;
            }

            ProfileManager.LogDebug("Hub Data Source - Resolving password from string", ProfilerLevel.Verbose);

            try
            {
                return DaldevelHubDataSourceManager.ResolvePassword(ID, password);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return password;
            }

        }

        /// <summary>
        /// Resolves the connection's passwords in place on the hub side. Offline, nothing is done,
        /// and an ApiException leaves the connection as it was.
        /// </summary>
        public override void ResolvePasswords(Connection connection)
        {
            if (IsOffline)
            {
                return;
            }

            ProfileManager.LogDebug($"Hub Data Source - Resolving password for connection {connection.Name}", ProfilerLevel.Verbose);

            try
            {
                DaldevelHubDataSourceManager.ResolvePasswords(ID, connection);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
            if (IsOffline)
            {
                return;
            }

            ProfileManager.LogDebug($"Hub Data Source - Resolving password for attachment {attachmentItem.Title}", ProfilerLevel.Verbose);

            try
            {
                DaldevelHubDataSourceManager.ResolvePasswords(ID, connection, attachmentItem);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override string ResolveSensitive(string sensitive)
        {
            if (IsOffline)
            {
                return sensitive;
            }

            ProfileManager.LogDebug($"Hub Data Source - Resolving sensitive from string", ProfilerLevel.Verbose);

            try
            {
                return DaldevelHubDataSourceManager.ResolveSensitive(ID, sensitive);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return sensitive;
            }
        }

        public override string ResolveSensitiveOrPassword(string value)
        {
            if (IsOffline)
            {
                return value;
            }

            try
            {
                return DaldevelHubDataSourceManager.ResolveSensitiveOrPassword(ID, value);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return value;
            }
        }

        public override string ResolveSensitiveOrPassword(Connection connection, string value)
        {
            if (IsOffline)
            {
                return value;
            }

            try
            {
                return DaldevelHubDataSourceManager.ResolveSensitiveOrPassword(ID, connection, value);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return value;
            }
        }

        /// <summary>
        /// Unlike the other overloads this one returns null when offline. ItemID must parse as an
        /// integer index into the history, and a FormatException from that parse is not handled.
        /// </summary>
        public override string ResolveSensitiveOrPassword(Connection connection, PasswordHistory passwordHistory)
        {
            if (IsOffline)
            {
                return null;
            }

            try
            {
                var index = int.Parse(passwordHistory.ItemID);
                return DaldevelHubDataSourceManager.ResolveSensitiveOrPassword(ID, connection, passwordHistory.Password, index);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return passwordHistory.Password;
            }
        }

        public override void ResolveSensitives(Connection connection)
        {
            if (IsOffline)
            {
                return;
            }

            ProfileManager.LogDebug($"Hub Data Source - Resolving sensitives for connection {connection.Name}", ProfilerLevel.Verbose);

            try
            {
                DaldevelHubDataSourceManager.ResolveSensitives(ID, connection);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        /// <summary>
        /// Returns a tri-state result: false when offline or for the None vault, null after an
        /// ApiException, and otherwise the manager's result.
        /// </summary>
        public override bool? SaveConnection(Connection connection)
        {
            if (IsOffline)
            {
                return false;
            }

            ProfileManager.LogDebug($"Hub Data Source - Saving connection {connection.Name}", ProfilerLevel.Verbose);

            try
            {
                var vaultId = Guid.Parse(connection.RepositoryID);

                // Entries in the None repository are never sent to the hub.
                if (vaultId == RepositoryManager.NoneRepositoryID)
                {
                    return false;
                }

                // Shared templates are saved system-wide, while other entries are saved into their
                // vault.
                return connection.SharedTemplate ?
                    DaldevelHubDataSourceManager.SaveTemplate(ID, connection) : 
                    DaldevelHubDataSourceManager.SaveConnection(ID, vaultId, connection);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// There is no offline check here. The ID must be a GUID string, and the manager's returned
        /// string is passed through, or null after an ApiException.
        /// </summary>
        public override string SavePasswordTemplate(PasswordConfiguration passwordConfiguration, bool add)
        {
            var dataSourceId = ID;
            var templateId = Guid.Parse(passwordConfiguration.ID);

            try
            {
                return DaldevelHubDataSourceManager.SavePasswordTemplate(dataSourceId, templateId, passwordConfiguration);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override bool ShouldSerializeAutoRefreshInterval()
        {
            // Matches the constructor's default of 600, so only a changed interval is serialized.
            return AutoRefreshInterval != 600;
        }

        /// <summary>
        /// Each Create*SubDataSource override supplies the hub-specific sub data source the base
        /// class asks for.
        /// </summary>
        protected override AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new HubAttachmentSubDataSource();
        }

        protected override ConnectionOverrideSubDataSource CreateConnectionOverrideSubDataSource()
        {
            return new HubConnectionOverrideSubDataSource();
        }

        protected override HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HubHandbookSubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new HubLogSubDataSource();
        }

        protected override MRUSubDataSource CreateMRUSubDataSource()
        {
            return new HubMRUSubDataSource();
        }

        protected override OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new HubOfflineSubDataSource();
        }

        protected override PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new HubPasswordHistorySubDataSource();
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new HubSecuritySubDataSource();
        }

        private static bool IsDefaultRepository(string repositoryID)
        {
            // Null, empty and the default-repository marker string all mean the hub's default
            // vault should be used.
            return string.IsNullOrEmpty(repositoryID) ||
                repositoryID == RepositoryManager.DefaultRepositoryIDString;
        }

        private PasswordComplexityUsage GetPasswordComplexityUsage(SystemSettings systemSettings)
        {
            // Both template-enforcing settings map to a matching complexity usage; every other
            // enforcement value becomes Unspecified.
            switch (systemSettings.PasswordTemplateEnforcement)
            {
                case PasswordTemplateEnforcement.EntriesMustUseTemplates:
                    return PasswordComplexityUsage.AlwaysUsePasswordTemplateOnly;
                case PasswordTemplateEnforcement.EntriesMustUseColorCodedTemplates:
                    return PasswordComplexityUsage.AlwaysUsePasswordTemplate;
                default:
                    return PasswordComplexityUsage.Unspecified;
            }
        }
    }
}
