/*
 * Provides a data source for the user's private vault inside a hub connection. It takes its ID and
 * repository from the parent's UserVaultId. Settings, login and password or sensitive-value
 * resolution are forwarded to the parent HubConnectionDataSource. Connection storage goes through
 * DaldevelHubDataSourceManager, keyed by this ID and the vault ID. Hub API errors are passed to
 * the parent's handler, and the calling method then returns false or null. GetConnections sends
 * the stored cache ID and version so the hub can report changes, then updates both from the cached
 * transaction states. Each sub data source is created as a hub-specific type.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Delegates;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Linq;


namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Hub = global::Daldevel.Hub;

    public class HubPrivateConnectionDataSource : BaseConnectionDataSource, IHubApiExceptionHandler
    {

        /// <summary>
        /// SetPrivateVaultMode runs before ID is assigned, so it receives the vault ID as an
        /// argument instead of reading ID.
        /// </summary>
        public HubPrivateConnectionDataSource(HubConnectionDataSource parent)
        {
            this.Parent = parent;
            SetPrivateVaultMode(parent, UserVaultId);
            this.ID = UserVaultId;
        }


        public override bool CachingEnabled => this.Parent.CachingEnabled;
        /// <summary>
        /// XmlIgnore keeps this derived view of the string cache ID out of XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Guid ConnectionCacheIDAsGuid => ConnectionCacheID.ToGuid();
        /// <summary>
        /// Reads the first eight bytes of ConnectionCacheVersion back as a long. For example, bytes
        /// written by BitConverter.GetBytes(42L) in GetConnections read back as 42.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public long ConnectionCacheVersionAsLong => BitConverter.ToInt64(this.ConnectionCacheVersion, 0);
        public override DataSourceCategory DataSourceCategory => this.Parent.DataSourceCategory;
        public override DataSourceType DataSourceType => this.Parent.DataSourceType;
        public override DataSourceUsage DataSourceUsage => this.Parent.DataSourceUsage;
        public override bool ForceSecureFieldsWhenAvailable => this.Parent.ForceSecureFieldsWhenAvailable;
        public HubConnectionDataSource Parent { get; private set; }
        public override bool IsAdvancedDataSource => this.Parent.IsAdvancedDataSource;
        public override bool IsCustomOffline => this.Parent.IsCustomOffline;
        public override bool IsCustomOfflineModeAvailable => this.Parent.IsCustomOffline;
        public override bool IsDataSourceSettingsSupported => this.Parent.IsDataSourceSettingsSupported;
        /// <summary>
        /// The source counts as logged in only when the manager holds both a hub key and a client
        /// for this ID.
        /// </summary>
        public override bool IsLogged => DaldevelHubDataSourceManager.HasHubKey(this.ID) && DaldevelHubDataSourceManager.HasClient(this.ID);

        public override bool MustResolveSensitiveProperties => this.Parent.MustResolveSensitiveProperties;
        protected override OfflineMode OfflineModeOverride => this.Parent.OfflineMode;
        /// <summary>
        /// The repository ID is the same vault GUID that the constructor assigns to ID, in string
        /// form.
        /// </summary>
        public override string RepositoryID => this.UserVaultId.ToString();
        public override bool SupportBackup => this.Parent.SupportBackup;
        public override bool SupportDataSourceInfoHtml => this.Parent.SupportDataSourceInfoHtml;
        public override bool SupportIntelligentCaching => this.Parent.SupportIntelligentCaching;
        public override bool SupportLogOff => this.Parent.SupportLogOff;
        public override bool SupportOfflineMode => this.Parent.SupportOfflineMode;
        public override bool SupportReports => this.Parent.SupportReports;
        public override string SvgName => this.Parent.SvgName;
        public override string TypeName => this.Parent.TypeName;
        public Guid UserVaultId => this.Parent.UserVaultId;

        public override bool DeleteConnection(Connection connection)
        {
            try
            {
                if (connection.SharedTemplate)
                {
                    // A shared template is first deleted as a template. Only if that returns false
                    // is it deleted as an ordinary connection in the vault.
                    return DaldevelHubDataSourceManager.DeleteTemplate(ID, connection.ID) || DaldevelHubDataSourceManager.DeleteConnection(ID, UserVaultId, connection.ID);
                }
                else
                {
                    return DaldevelHubDataSourceManager.DeleteConnection(ID, UserVaultId, connection.ID);
                }
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
                return false;
            }
        }

        public override string GetConnectionCacheID()
        {
            return connectionCacheId;
        }

        public override Connection[] GetConnections()
        {
            // Login is delegated to the parent, so a missing key or client here logs in the whole
            // hub connection.
            if (!IsLogged)
            {
                Login();
            }

            try
            {
                // The stored cache ID and version go with the request. A 304 reply is treated
                // below as no change.
                var connections = DaldevelHubDataSourceManager.GetConnections(ID, UserVaultId, ConnectionCacheIDAsGuid, ConnectionCacheVersionAsLong);
                var transactionStates = DaldevelHubDataSourceManager.GetCachedTransactionStates(ID);

                // The cache ID becomes the system transaction state's ID. The version becomes this
                // vault's tick, or 1 when the vault is missing or its tick is zero or negative.
                // For example, tick 0 stores 1 and tick 42 stores 42, each as eight bytes.
                ConnectionCacheID = transactionStates.System.Id.ToString();
                long tick = transactionStates.Vaults.ContainsKey(this.UserVaultId.ToString()) ? ((Hub.Clients.HubTransactionState)transactionStates.Vaults[this.UserVaultId.ToString()]).Tick : 1;
                ConnectionCacheVersion = BitConverter.GetBytes(tick > 0 ? tick : 1);

                // The engine's internal list is cleared before the fresh set is returned, and
                // shared templates are left out of the result.
                this.Engine.InternalConnectionList.Clear(true);

                return connections.Where(c => !c.SharedTemplate).ToArray();
            }
            catch (Hub.Clients.ApiException ex)
            {
                // A 304 returns an empty array. This keeps it apart from the null returned after
                // other API errors, which the parent handles first.
                if (ex.StatusCode == 304)
                {
                    // no change
                    return Array.Empty<Connection>();
                }
                HandleApiException(ex);
                return null;
            }
        }

        public void HandleApiException(Hub.Clients.ApiException e)
        {
            this.Parent.HandleApiException(e);
        }

        public override bool HasSecurityChanged()
        {
            // The parent checks for security changes using this source's ID and the cache ID as a
            // GUID.
            return this.Parent.HasSecurityChanged(this.ID, this.ConnectionCacheID.ToGuid());
        }

        public override bool HasSessionChanged()
        {
            // The parent checks for session changes using the vault ID and the raw version bytes
            // stored by the last GetConnections.
            return this.Parent.HasSessionChanged(this.ID, this.UserVaultId, this.ConnectionCacheVersion);
        }

        public bool IsSupportedSince(string version)
        {
            return this.Parent.IsSupportedSince(version);
        }

        /// <summary>
        /// Login and the Resolve methods below all delegate to the parent, which holds the hub
        /// session.
        /// </summary>
        public override void Login()
        {
            this.Parent.Login();
        }

        public override string ResolvePassword(string password)
        {
            return this.Parent.ResolvePassword(password);
        }

        public override void ResolvePasswords(Connection connection)
        {
            this.Parent.ResolvePasswords(connection);
        }

        public override void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
            this.Parent.ResolvePasswords(connection, attachmentItem);
        }

        public override string ResolveSensitive(string sensitiveValue)
        {
            return this.Parent.ResolveSensitive(sensitiveValue);
        }

        public override string ResolveSensitiveOrPassword(string value)
        {
            return this.Parent.ResolveSensitiveOrPassword(value);
        }

        public override string ResolveSensitiveOrPassword(Connection connection, string value)
        {
            return this.Parent.ResolveSensitiveOrPassword(connection, value);
        }

        public override string ResolveSensitiveOrPassword(Connection connection, PasswordHistory passwordHistory)
        {
            return this.Parent.ResolveSensitiveOrPassword(connection, passwordHistory);
        }

        public override void ResolveSensitives(Connection connection)
        {
            this.Parent.ResolveSensitives(connection);
        }

        public override bool? SaveConnection(Connection connection)
        {
            try
            {
                // Saves to the vault named by UserVaultId under this source's ID. The manager's
                // result passes through unchanged, while an API error is handled by the parent and
                // reported as false.
                return DaldevelHubDataSourceManager.SaveConnection(this.ID, this.UserVaultId, connection);
            }
            catch (Hub.Clients.ApiException ex)
            {
                this.Parent.HandleApiException(ex);
                return false;
            }
        }

        protected override BaseConnectionDataSource Create()
        {
            // The copy is built on the same parent, so it shares the vault ID and every forwarded
            // setting.
            return new HubPrivateConnectionDataSource(this.Parent);
        }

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
            // Security uses the private variant, whose GetUser marks the returned user as
            // administrator.
            return new HubPrivateSecuritySubDataSource();
        }
    }
}
