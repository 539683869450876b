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

        public string RepositoryID { get; set; }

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
        private LogSubDataSource log;

        [NonSerialized]
        private OfflineSubDataSource offline;

        private OfflineMode offlineMode = OfflineMode.All;

        [NonSerialized]
        private SecureString offlinePassword;

        [NonSerialized]
        private SecuritySubDataSource security;

        [XmlIgnore]
        public string ConnectionCacheID { get; set; }

        [XmlIgnore]
        public byte[] ConnectionCacheVersion { get; set; } = new byte[8];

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
        public LogSubDataSource Log => this.log ?? (this.log = this.CreateLogSubDataSource());

        public OfflineMode LastKnownOfflineMode { get; set; } = OfflineMode.Unknown;

        [XmlIgnore]
        public OfflineSubDataSource Offline => this.offline ?? (this.offline = this.CreateOfflineSubDataSource());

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
        public SecuritySubDataSource Security => this.security ?? (this.security = this.CreateSecuritySubDataSource());

        [XmlIgnore]
        public virtual bool SupportOfflineMode => false;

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

        protected virtual LogSubDataSource CreateLogSubDataSource()
        {
            return new LogSubDataSource { DataSource = this };
        }

        protected virtual OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new OfflineSubDataSource { DataSource = this };
        }

        protected virtual SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SecuritySubDataSource();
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

        public virtual bool? SaveConnection(Connection connection)
        {
            return false;
        }

        public virtual void SaveDataSourceSettings(DataSourceSettings settings)
        {
        }
        #endregion
    }
}
