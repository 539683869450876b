using System;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A place where entries are kept, as listed in the options.
    /// </summary>
    [Serializable]
    public abstract class BaseConnectionDataSource
    {
        #region Properties
        public string DuoApiHostname { get; set; }

        public string DuoIntegrationKey { get; set; }

        public string DuoSecretKey { get; set; }

        public string DuoUsername { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public virtual string RepositoryID { get; set; } = RepositoryManager.DefaultRepositoryIDString;

        [XmlIgnore]
        public abstract DataSourceType DataSourceType { get; }

        [XmlIgnore]
        public virtual bool IsAdvancedDataSource => false;

        [XmlIgnore]
        public virtual bool IsLogged => true;

        [XmlIgnore]
        public virtual bool IsReadOnly => false;

        /// <summary>
        /// How many batches of saves are open (BeginBatch without its EndBatch).
        /// </summary>
        [XmlIgnore]
        public int BatchDepth { get; private set; }

        /// <summary>
        /// Whether saves are being grouped: the engine leaves its list unsorted until the batch ends.
        /// </summary>
        [XmlIgnore]
        public bool IsInBatch => this.BatchDepth > 0;
        #endregion

        #region Offline
        public static readonly byte[] MinVersion = new byte[8];

        [NonSerialized]
        private AttachmentSubDataSource attachment;

        [NonSerialized]
        private ConnectionEngine engine;

        [NonSerialized]
        private LogSubDataSource log;

        [NonSerialized]
        private OfflineSubDataSource offline;

        private OfflineMode offlineMode = OfflineMode.All;

        [NonSerialized]
        private SecureString offlinePassword;

        [NonSerialized]
        private SecuritySubDataSource security;

        [NonSerialized]
        private StateSubDataSource state;

        [NonSerialized]
        private ConnectionOverrideSubDataSource connectionOverride;

        [NonSerialized]
        private HandbookSubDataSource handbook;

        [NonSerialized]
        private MRUSubDataSource mru;

        [NonSerialized]
        private PasswordHistorySubDataSource passwordHistory;

        [XmlIgnore]
        public ConnectionOverrideSubDataSource ConnectionOverride => this.connectionOverride ?? (this.connectionOverride = this.Adopt(this.CreateConnectionOverrideSubDataSource()));

        [XmlIgnore]
        public HandbookSubDataSource Handbook => this.handbook ?? (this.handbook = this.Adopt(this.CreateHandbookSubDataSource()));

        [XmlIgnore]
        public MRUSubDataSource MRU => this.mru ?? (this.mru = this.Adopt(this.CreateMRUSubDataSource()));

        [XmlIgnore]
        public PasswordHistorySubDataSource PasswordHistory => this.passwordHistory ?? (this.passwordHistory = this.Adopt(this.CreatePasswordHistorySubDataSource()));

        [XmlIgnore]
        public AttachmentSubDataSource Attachment => this.attachment ?? (this.attachment = this.Adopt(this.CreateAttachmentSubDataSource()));

        [NonSerialized]
        protected string connectionCacheId;

        [XmlIgnore]
        public string ConnectionCacheID
        {
            get { return this.connectionCacheId; }
            set { this.connectionCacheId = value; }
        }

        [XmlIgnore]
        public byte[] ConnectionCacheVersion { get; set; } = new byte[8];

        [XmlIgnore]
        public ConnectionEngine Engine => this.engine ?? (this.engine = new ConnectionEngine(this));

        public DataSourceFilters Filters { get; } = new DataSourceFilters();

        [XmlIgnore]
        public virtual bool IsCustomOffline => false;

        [XmlIgnore]
        public virtual bool IsCustomOfflineModeAvailable => false;

        [XmlIgnore]
        public bool IsGoingOnline { get; set; }

        [XmlIgnore]
        public bool IsOffline { get; set; }

        [XmlIgnore]
        public bool IsReady { get; set; }

        [XmlIgnore]
        public bool IsSecuritySupported => this.Security.IsSupported;

        [XmlIgnore]
        public LogSubDataSource Log => this.log ?? (this.log = this.Adopt(this.CreateLogSubDataSource()));

        public OfflineMode LastKnownOfflineMode { get; set; } = OfflineMode.Unknown;

        [XmlIgnore]
        public OfflineSubDataSource Offline => this.offline ?? (this.offline = this.Adopt(this.CreateOfflineSubDataSource()));

        [XmlIgnore]
        public BaseOfflineEngine OfflineEngine => OfflineManager.GetOfflineEngine(this.Engine);

        public OfflineMode OfflineMode
        {
            get { return this.OfflineModeOverride; }
            set { this.offlineMode = value; }
        }

        [XmlIgnore]
        public SecureString OfflinePassword
        {
            get
            {
                if (this.offlinePassword == null)
                {
                    this.offlinePassword = OptionService.Options.OfflineSecurity == OfflineSecurity.UseOfflinePassword
                        ? OptionService.Options.OfflinePassword
                        : StringUtils.EmptySecureString;
                }

                return this.offlinePassword;
            }
        }

        [XmlIgnore]
        public virtual bool PrivateVaultMode => this.PrivateVaultParentDataSource != null;

        [XmlIgnore]
        public BaseConnectionDataSource PrivateVaultParentDataSource { get; set; }

        [XmlIgnore]
        public RepositoryEntity Repository { get; set; }

        [XmlIgnore]
        public SecuritySubDataSource Security => this.security ?? (this.security = this.Adopt(this.CreateSecuritySubDataSource()));

        [XmlIgnore]
        public StateSubDataSource State => this.state ?? (this.state = this.Adopt(this.CreateStateSubDataSource()));

        [XmlIgnore]
        public virtual bool SupportOfflineMode => false;

        /// <summary>
        /// Whether each user of the data source can keep credentials of his own (My Personal Credentials): the data sources that know their users.
        /// </summary>
        public virtual bool SupportMyPersonalCredentials => false;

        [XmlIgnore]
        public virtual bool SupportPingOnline => false;

        [XmlIgnore]
        public bool UserCancelled { get; set; }

        [XmlIgnore]
        protected virtual OfflineMode OfflineModeOverride => this.offlineMode;

        public virtual bool AllowOffline(OfflineMode mode)
        {
            return this.SupportOfflineMode && (this.OfflineMode & mode) == mode;
        }

        public BaseConnectionDataSource Clone()
        {
            var clone = (BaseConnectionDataSource)this.MemberwiseClone();
            clone.attachment = null;
            clone.engine = null;
            clone.log = null;
            clone.offline = null;
            clone.security = null;
            clone.connectionOverride = null;
            clone.handbook = null;
            clone.mru = null;
            clone.passwordHistory = null;
            return clone;
        }

        public virtual TwoFactorInfo GetResolvedTwoFactorInfo()
        {
            return null;
        }

        public virtual bool PingOnline()
        {
            return true;
        }

        public virtual bool PromptForTwoFactorBeforeGoingOffline()
        {
            return false;
        }

        public void ResetConnectionCache()
        {
            this.ConnectionCacheID = null;
            this.ConnectionCacheVersion = MinVersion;
        }

        public void ResetOfflinePassword()
        {
            this.offlinePassword = null;
        }

        public virtual void SaveConnectionOverrides(string connectionOverrides)
        {
        }

        protected virtual StateSubDataSource CreateStateSubDataSource()
        {
            return new StateSubDataSource();
        }

        protected virtual LogSubDataSource CreateLogSubDataSource()
        {
            return new LogSubDataSource { DataSource = this };
        }

        protected virtual AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new AttachmentSubDataSource { DataSource = this };
        }

        protected virtual OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new OfflineSubDataSource { DataSource = this };
        }

        protected virtual ConnectionOverrideSubDataSource CreateConnectionOverrideSubDataSource()
        {
            return new ConnectionOverrideSubDataSource();
        }

        protected virtual HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HandbookSubDataSource();
        }

        protected virtual MRUSubDataSource CreateMRUSubDataSource()
        {
            return new MRUSubDataSource();
        }

        protected virtual PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new PasswordHistorySubDataSource();
        }

        private T Adopt<T>(T subDataSource) where T : SubDataSource
        {
            if (subDataSource != null)
            {
                subDataSource.DataSource = this;
            }

            return subDataSource;
        }

        protected virtual SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SecuritySubDataSource();
        }
        #endregion

        #region Hub
        [XmlIgnore]
        public virtual bool AllowCustomImageDefaultValue => true;

        public bool AlwaysAskForPassword { get; set; }

        [XmlIgnore]
        public string ScriptingApplicationPassword { get; set; }

        [XmlIgnore]
        public string ScriptingTenantID { get; set; }

        public int AutoRefreshInterval { get; set; }

        [XmlIgnore]
        public virtual bool CachingEnabled => false;

        [XmlIgnore]
        public virtual DataSourceCategory DataSourceCategory => DataSourceCategory.None;

        [XmlIgnore]
        public virtual DataSourceUsage DataSourceUsage => DataSourceUsage.None;

        [XmlIgnore]
        public virtual Daldevel.Drawing.Image ImageLarge => new Daldevel.Drawing.Image();

        [XmlIgnore]
        public virtual bool ForceSecureFieldsWhenAvailable => false;

        [XmlIgnore]
        public virtual bool IsDataSourceSettingsSupported => false;

        [XmlIgnore]
        public virtual bool IsAccessRequestSupported => false;

        [XmlIgnore]
        public virtual bool IsAccessRequestReady => this.IsAccessRequestSupported;

        [XmlIgnore]
        public virtual bool IsPrivateVaultFavoritesSupported => false;

        [XmlIgnore]
        public virtual bool SupportMasterKey => false;

        /// <summary>
        /// Where the data source's backups go; none for a data source that is not backed up.
        /// </summary>
        [XmlIgnore]
        public virtual BackupConnectionType? BackupConnectionType => null;

        [XmlIgnore]
        public virtual bool MustResolveSensitiveProperties => false;

        [XmlIgnore]
        public BaseConnectionDataSource PrivateVaultDataSource { get; set; }

        [XmlIgnore]
        public virtual bool SupportBackup => false;

        [XmlIgnore]
        public virtual bool SupportDataSourceInfoHtml => false;

        [XmlIgnore]
        public virtual bool SupportIntelligentCaching => false;

        [XmlIgnore]
        public virtual bool SupportLogOff => false;

        [XmlIgnore]
        public virtual bool SupportPAMApproval => false;

        [XmlIgnore]
        public virtual bool SupportReports => false;

        [XmlIgnore]
        public virtual string SvgName => null;

        [XmlIgnore]
        public virtual string TypeName => this.DataSourceType.ToString();

        public virtual void Assign(BaseConnectionDataSource dataSource)
        {
            dataSource.Name = this.Name;
            dataSource.RepositoryID = this.RepositoryID;
            dataSource.AlwaysAskForPassword = this.AlwaysAskForPassword;
            dataSource.AutoRefreshInterval = this.AutoRefreshInterval;
            dataSource.OfflineMode = this.offlineMode;
        }

        public virtual void ApproveAccessRequest(Guid id, string message, string userName, DateTime? expirationDate)
        {
        }

        public virtual void CreateAccessRequest(AccessRequestEntity request)
        {
        }

        public virtual void DenyAccessRequest(Guid id, string message, string userName)
        {
        }

        public virtual AccessRequestEntity GetAccessRequest(Guid id)
        {
            return null;
        }

        public virtual AccessRequestEntity[] GetAccessRequests()
        {
            return new AccessRequestEntity[0];
        }

        public virtual void LockAccessRequest(Guid id)
        {
        }

        public virtual void UnlockAccessRequest(Guid id)
        {
        }

        public virtual void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
        {
        }

        public virtual void ClearCredentials()
        {
        }

        public virtual BaseConnectionDataSource CreatePrivateVaultDataSource()
        {
            return null;
        }

        public virtual void DeletePasswordTemplate(PasswordConfiguration template)
        {
        }

        public virtual void DisableDataSourcePassword()
        {
        }

        public virtual string GetConnectionCacheID()
        {
            return this.connectionCacheId;
        }

        public virtual bool HasSecurityChanged()
        {
            return false;
        }

        public virtual bool HasSessionChanged()
        {
            return false;
        }

        public virtual string ResolvePassword(string password)
        {
            return password;
        }

        public virtual void ResolvePasswords(Connection connection)
        {
        }

        public virtual void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
        }

        public virtual string ResolveSensitive(string sensitive)
        {
            return sensitive;
        }

        public virtual string ResolveSensitiveOrPassword(string value)
        {
            return value;
        }

        public virtual string ResolveSensitiveOrPassword(Connection connection, string value)
        {
            return value;
        }

        public virtual string ResolveSensitiveOrPassword(Connection connection, PasswordHistory passwordHistory)
        {
            return passwordHistory?.Password;
        }

        public virtual void ResolveSensitives(Connection connection)
        {
        }

        public virtual string SavePasswordTemplate(PasswordConfiguration passwordConfiguration, bool add)
        {
            return passwordConfiguration.ID;
        }

        public virtual bool ShouldSerializeAutoRefreshInterval()
        {
            return this.AutoRefreshInterval != 0;
        }

        protected virtual BaseConnectionDataSource Create()
        {
            return (BaseConnectionDataSource)Activator.CreateInstance(this.GetType());
        }

        protected void SetPrivateVaultMode(BaseConnectionDataSource parent, Guid vaultId)
        {
            this.PrivateVaultParentDataSource = parent;
            this.RepositoryID = vaultId.ToString();
        }
        #endregion

        #region Private vault
        /// <summary>
        /// Whether the root entry is made on the fly rather than read from the data source.
        /// </summary>
        [XmlIgnore]
        public virtual bool SupportDynamicRootCreation => false;

        [XmlIgnore]
        public virtual bool SupportPrivateVaultRootCreation => false;

        [XmlIgnore]
        public virtual string DefaultPrivateVaultSecurityProvider => DefaultSecurityProvider.ProviderName;

        /// <summary>
        /// The security provider of a new private vault: a shared passphrase made from the user.
        /// </summary>
        public virtual ISecurityProvider CreateDefaultPrivateVaultSecurityProvider(string passphrase)
        {
            return new SharedPasswordSecurityProvider(passphrase);
        }
        #endregion

        #region Methods
        public virtual void BeginBatch()
        {
            this.BatchDepth++;
        }

        /// <summary>
        /// Whether the data source's data may be brought to a newer data version: it must be writable.
        /// </summary>
        public virtual bool CanMigrateDataSource()
        {
            return !this.IsReadOnly;
        }

        public virtual bool DeleteConnection(Connection connection)
        {
            return false;
        }

        public virtual void EndBatch()
        {
            if (this.BatchDepth > 0)
            {
                this.BatchDepth--;
            }
        }

        public virtual Connection[] GetConnections()
        {
            return new Connection[0];
        }

        public virtual TwoFactorEntity GetBaseUserTwoFactorEntity(Guid userID, TwoFactorAuthenticationType authenticationType)
        {
            return null;
        }

        public virtual DataSourceSettings GetDataSourceSettings()
        {
            return new DataSourceSettings();
        }

        public virtual void Login()
        {
        }

        public virtual void Logoff(bool resetCredentials = true)
        {
        }

        /// <summary>
        /// Saves the settings, then every entry again, so that the entries are written with what the new settings say (the unsafe password, for one).
        /// </summary>
        public virtual void ReSaveConnections(Connection[] connections, DataSourceSettings settings)
        {
            this.SaveDataSourceSettings(settings);

            foreach (Connection connection in connections ?? new Connection[0])
            {
                this.SaveConnection(connection);
            }
        }

        public virtual bool? SaveConnection(Connection connection)
        {
            return false;
        }

        public virtual void SaveDataSourceSettings(DataSourceSettings settings)
        {
        }

        /// <summary>
        /// What holds the data source rights: the data source settings.
        /// </summary>
        public virtual Interfaces.IPermissionsProvider GetPermissionsProvider()
        {
            return this.GetDataSourceSettings();
        }

        /// <summary>
        /// Saves the data source rights that the provider holds.
        /// </summary>
        public virtual void SavePermissions(Interfaces.IPermissionsProvider permissionsProvider)
        {
            if (permissionsProvider is DataSourceSettings settings)
            {
                this.SaveDataSourceSettings(settings);
            }
        }

        /// <summary>
        /// The message shown when the data source cannot be reached.
        /// </summary>
        public virtual string GetConnectionErrorMessage(System.Exception exception)
        {
            return exception?.Message ?? string.Empty;
        }
        #endregion

        [XmlIgnore]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Whether the subscription of the data source's service has ended; a data source without subscription never expires.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsExpired => false;

        public bool IsOfflineCacheDirty { get; set; }

        /// <summary>
        /// Whether the store itself moves the entries of a folder whose folder entry is renamed; the stores here don't, so
        /// ActionManager.RenameGroup saves each of them under the new path.
        /// </summary>
        [XmlIgnore]
        public virtual bool SupportsChildGroupRename => false;

        /// <summary>
        /// Lets go of the entries and parts that the data source holds in memory.
        /// </summary>
        public virtual void Dispose()
        {
            this.engine = null;
            this.ResetUserCache();
        }

        /// <summary>
        /// Forgets the user's rights read from the data source, to read them again.
        /// </summary>
        public virtual void ResetUserCache()
        {
            this.security = null;
            this.state = null;
        }

        public virtual bool IsSystemSettingsPermissionsSupported => false;

        public virtual bool SupportRecordingServer => false;

        public virtual bool SupportRemoteTRPRecording => false;

        public virtual bool SupportUserTimeBasedAccess => false;

        /// <summary>
        /// How the data source's entries are kept in the offline cache.
        /// </summary>
        public SessionCachingType SessionCachingType { get; set; } = SessionCachingType.AlwaysKeepLatest;
    }
}
