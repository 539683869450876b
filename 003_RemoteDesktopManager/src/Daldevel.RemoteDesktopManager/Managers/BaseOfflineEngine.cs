using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Security;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The offline cache of a repository of a data source: a file that keeps copies of the entries, with the changes
    /// made while offline and the originals they replace, the security of the user, the repository and the data source settings.
    /// </summary>
    public abstract class BaseOfflineEngine
    {
        #region Constants
        private const string CacheIDProperty = "CacheID";
        private const string DataSourceSettingProperty = "DataSourceSetting";
        private const string ExpirationProperty = "Expiration";
        private const string PrivateConnectionCacheIDOriginalProperty = "PrivateConnectionCacheIDOriginal";
        private const string PrivateConnectionCacheIDProperty = "PrivateConnectionCacheID";
        private const string PrivateConnectionsProperty = "PrivateConnections";
        private const string RepositoryProperty = "Repository";
        private const string SecurityInfoProperty = "SecurityInfo";
        private const string UserProperty = "User";
        private const string UserOverridesHashOriginalProperty = "UserOverridesHashOriginal";
        private const string UserOverridesHashProperty = "UserOverridesHash";
        private const string UserOverridesProperty = "UserOverrides";
        private const string VersionProperty = "Version";
        #endregion

        #region Fields
        private readonly object storeLock = new object();
        private int batchCount;
        private OfflineStore store;
        #endregion

        #region Constructors
        protected BaseOfflineEngine(ConnectionEngine engine)
        {
            this.Engine = engine;
        }
        #endregion

        #region Properties
        public Guid CacheID
        {
            get { return Guid.TryParse(this.GetProperty(CacheIDProperty), out var id) ? id : Guid.Empty; }
            set { this.SetProperty(CacheIDProperty, value.ToString()); }
        }

        public string ConnectionString => $"Data Source={this.OfflineFileName}";

        public BaseConnectionDataSource DataSource => this.Engine?.DataSource;

        public ConnectionEngine Engine { get; set; }

        public bool Exists => !string.IsNullOrEmpty(this.OfflineFileName);

        public bool HasOfflineChanges
        {
            get
            {
                lock (this.storeLock)
                {
                    return this.Store.Items.Any(i => i.Action != OfflineAction.NA);
                }
            }
        }

        public bool HasOfflineUserSpecificSettingsChanges =>
            !string.Equals(this.UserOverridesHash ?? string.Empty, this.UserOverridesHashOriginal ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(this.PrivateConnectionCacheID ?? string.Empty, this.PrivateConnectionCacheIDOriginal ?? string.Empty, StringComparison.OrdinalIgnoreCase);

        public bool IsExpired
        {
            get
            {
                var value = this.GetProperty(ExpirationProperty);
                return !string.IsNullOrEmpty(value)
                    && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var expiration)
                    && expiration < DateTime.Now;
            }
        }

        public bool IsMeta { get; set; }

        public string OfflineFileName
        {
            get
            {
                var dataSource = this.DataSource;
                if (dataSource == null)
                {
                    return null;
                }

                var name = this.IsMeta ? "Meta" : FileService.ReplaceInvalidChars(this.Engine.RepositoryID ?? string.Empty);
                return Path.Combine(FileService.GetDataSourceDirectory(dataSource), $"Offline_{name}{this.FileExtension}");
            }
        }

        public string OfflineHash { get; set; }

        public string OfflineUserName { get; set; }

        public string PrivateConnectionCacheID
        {
            get { return this.GetProperty(PrivateConnectionCacheIDProperty); }
            set { this.SetProperty(PrivateConnectionCacheIDProperty, value); }
        }

        public string PrivateConnectionCacheIDOriginal
        {
            get { return this.GetProperty(PrivateConnectionCacheIDOriginalProperty); }
            set { this.SetProperty(PrivateConnectionCacheIDOriginalProperty, value); }
        }

        public string PrivateConnections
        {
            get { return this.GetProperty(PrivateConnectionsProperty); }
            set { this.SetProperty(PrivateConnectionsProperty, value); }
        }

        public string Repository
        {
            get { return this.GetProperty(RepositoryProperty); }
            set { this.SetProperty(RepositoryProperty, value); }
        }

        public SecurityInfo SecurityInfoObject
        {
            get { return SerializationManager.LoadObjectFromString<SecurityInfo>(this.GetProperty(SecurityInfoProperty)); }
            set { this.SetProperty(SecurityInfoProperty, value == null ? null : SerializationManager.SaveObjectToString(value)); }
        }

        public OfflineStats Stats { get; set; } = new OfflineStats();

        public UserEntity User
        {
            get { return SerializationManager.LoadObjectFromString<UserEntity>(this.GetProperty(UserProperty)); }
            set { this.SetProperty(UserProperty, value == null ? null : SerializationManager.SaveObjectToString(value)); }
        }

        public string UserOverrides
        {
            get { return this.GetProperty(UserOverridesProperty); }
            set { this.SetProperty(UserOverridesProperty, value); }
        }

        public string UserOverridesHash
        {
            get { return this.GetProperty(UserOverridesHashProperty); }
            set { this.SetProperty(UserOverridesHashProperty, value); }
        }

        public string UserOverridesHashOriginal
        {
            get { return this.GetProperty(UserOverridesHashOriginalProperty); }
            set { this.SetProperty(UserOverridesHashOriginalProperty, value); }
        }

        public byte[] Version
        {
            get
            {
                var value = this.GetProperty(VersionProperty);
                return string.IsNullOrEmpty(value) ? null : Convert.FromBase64String(value);
            }
            set { this.SetProperty(VersionProperty, value == null ? null : Convert.ToBase64String(value)); }
        }

        protected abstract string FileExtension { get; }

        private OfflineStore Store
        {
            get
            {
                if (this.store == null)
                {
                    this.store = this.ReadStore();
                }

                return this.store;
            }
        }
        #endregion

        #region Methods
        public void Add(IEnumerable<Connection> connections)
        {
            if (connections == null)
            {
                return;
            }

            lock (this.storeLock)
            {
                foreach (var connection in connections.Where(c => c != null))
                {
                    var item = this.FindItem(connection.ID.ToString());
                    if (item == null)
                    {
                        item = new OfflineStoreItem { ID = connection.ID.ToString() };
                        this.Store.Items.Add(item);
                    }

                    item.Action = connection.OfflineAction;
                    item.Data = SerializationManager.SaveObjectToString(connection);

                    if (item.Action == OfflineAction.NA)
                    {
                        item.OriginalData = null;
                    }
                }

                this.Changed();
            }
        }

        public void AddOrUpdate(Connection connection, OfflineAction? action, string original)
        {
            if (connection == null)
            {
                return;
            }

            lock (this.storeLock)
            {
                var item = this.FindItem(connection.ID.ToString());
                if (item == null)
                {
                    item = new OfflineStoreItem { ID = connection.ID.ToString(), Action = OfflineAction.Add };
                    this.Store.Items.Add(item);
                }
                else if (item.Action == OfflineAction.NA)
                {
                    item.Action = OfflineAction.Edit;
                }

                if (action.HasValue)
                {
                    item.Action = item.Action == OfflineAction.Add && action.Value == OfflineAction.Edit ? OfflineAction.Add : action.Value;
                }

                if (item.OriginalData == null && item.Action != OfflineAction.Add)
                {
                    item.OriginalData = original ?? item.Data;
                }

                connection.OfflineAction = item.Action;
                item.Data = SerializationManager.SaveObjectToString(connection);

                this.Changed();
            }
        }

        public void BeginBatch()
        {
            lock (this.storeLock)
            {
                this.batchCount++;
            }
        }

        public void ClearEngine()
        {
            lock (this.storeLock)
            {
                this.store = null;
                this.batchCount = 0;
                this.Stats = new OfflineStats();
            }
        }

        public void ClearOfflineFile(bool throwOnError)
        {
            lock (this.storeLock)
            {
                this.store = null;

                var fileName = this.OfflineFileName;
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return;
                }

                try
                {
                    File.Delete(fileName);
                }
                catch (IOException)
                {
                    if (throwOnError)
                    {
                        throw;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (throwOnError)
                    {
                        throw;
                    }
                }
            }
        }

        public void EndBatch()
        {
            lock (this.storeLock)
            {
                if (this.batchCount > 0)
                {
                    this.batchCount--;
                }

                this.Changed();
            }
        }

        public string GetDataSourceSettings()
        {
            return this.GetProperty(DataSourceSettingProperty);
        }

        public List<OfflineChange> GetOfflineEdits()
        {
            lock (this.storeLock)
            {
                return this.Store.Items
                    .Where(i => i.Action != OfflineAction.NA)
                    .Select(i => new { Item = i, Connection = SerializationManager.LoadObjectFromString<Connection>(i.Data) })
                    .Where(i => i.Connection != null)
                    .Select(i =>
                    {
                        i.Connection.OfflineAction = i.Item.Action;
                        return new OfflineChange { Offline = i.Connection, OfflineEngine = this };
                    })
                    .ToList();
            }
        }

        public string GetOriginalData(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            lock (this.storeLock)
            {
                var item = this.FindItem(connection.ID.ToString());
                return item == null ? null : item.OriginalData ?? item.Data;
            }
        }

        public void Initialize(bool force = false)
        {
            lock (this.storeLock)
            {
                if (force || this.store == null)
                {
                    this.store = this.ReadStore();
                }
            }
        }

        public IEnumerable<Connection> LoadConnectionsFromOfflineFile()
        {
            lock (this.storeLock)
            {
                var result = new List<Connection>();
                foreach (var item in this.Store.Items.Where(i => i.Action != OfflineAction.Delete))
                {
                    var connection = SerializationManager.LoadObjectFromString<Connection>(item.Data);
                    if (connection == null)
                    {
                        continue;
                    }

                    connection.OfflineAction = item.Action;
                    result.Add(connection);
                }

                return result;
            }
        }

        public void OfflineUnloaded()
        {
            this.ReleaseResources();
            this.OfflineHash = null;
            this.OfflineUserName = null;
        }

        public void ReleaseResources()
        {
            lock (this.storeLock)
            {
                if (this.store != null && this.store.IsDirty)
                {
                    this.WriteStore();
                }

                this.store = null;
            }
        }

        public void Remove(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            lock (this.storeLock)
            {
                if (this.Store.Items.RemoveAll(i => i.ID == connection.ID.ToString()) > 0)
                {
                    this.Changed();
                }
            }
        }

        public void RollbackChanges(List<OfflineChange> changes)
        {
            if (changes == null)
            {
                return;
            }

            lock (this.storeLock)
            {
                foreach (var change in changes.Where(c => c.Offline != null && (c.OfflineEngine == null || c.OfflineEngine == this)))
                {
                    var item = this.FindItem(change.Offline.ID.ToString());
                    if (item == null)
                    {
                        continue;
                    }

                    if (item.Action == OfflineAction.Add || item.OriginalData == null)
                    {
                        this.Store.Items.Remove(item);
                        continue;
                    }

                    item.Data = item.OriginalData;
                    item.OriginalData = null;
                    item.Action = OfflineAction.NA;
                }

                this.Changed();
            }
        }

        public void SaveConnections()
        {
            lock (this.storeLock)
            {
                if (this.batchCount == 0 && this.store != null)
                {
                    this.WriteStore();
                }
            }
        }

        public void SavePassword(string connectionString, SecureString password)
        {
            lock (this.storeLock)
            {
                if (this.store == null)
                {
                    this.store = this.ReadStore();
                }

                this.WriteStore();
            }
        }

        public void SetPrivateVault(string privateConnections, string cacheID, string cacheIDOriginal)
        {
            this.BeginBatch();
            try
            {
                this.PrivateConnections = privateConnections;
                this.PrivateConnectionCacheID = cacheID;
                this.PrivateConnectionCacheIDOriginal = cacheIDOriginal;
            }
            finally
            {
                this.EndBatch();
            }
        }

        public void SetProperty(string name, string value)
        {
            lock (this.storeLock)
            {
                var property = this.Store.Properties.FirstOrDefault(p => p.Name == name);
                if (value == null)
                {
                    if (property != null)
                    {
                        this.Store.Properties.Remove(property);
                        this.Changed();
                    }

                    return;
                }

                if (property == null)
                {
                    property = new OfflineStoreProperty { Name = name };
                    this.Store.Properties.Add(property);
                }
                else if (property.Value == value)
                {
                    return;
                }

                property.Value = value;
                this.Changed();
            }
        }

        public void SetUserOverrides(string userOverrides, string hash, string hashOriginal)
        {
            this.BeginBatch();
            try
            {
                this.UserOverrides = userOverrides;
                this.UserOverridesHash = hash;
                this.UserOverridesHashOriginal = hashOriginal;
            }
            finally
            {
                this.EndBatch();
            }
        }

        public void SetVersion(byte[] version)
        {
            this.Version = version;
        }

        public void UpdateDataSourceSettings()
        {
            var settings = this.Engine?.DataSourceSettings;
            if (settings == null)
            {
                return;
            }

            this.SetProperty(DataSourceSettingProperty, SerializationManager.SaveObjectToString(settings));
        }

        public void UpdateOffline(DateTime expiration)
        {
            this.SetProperty(ExpirationProperty, expiration.ToString("o", CultureInfo.InvariantCulture));
        }

        private void Changed()
        {
            if (this.store == null)
            {
                return;
            }

            this.store.IsDirty = true;

            if (this.batchCount == 0)
            {
                this.WriteStore();
            }
        }

        private OfflineStoreItem FindItem(string id)
        {
            return this.Store.Items.FirstOrDefault(i => i.ID == id);
        }

        private string GetProperty(string name)
        {
            lock (this.storeLock)
            {
                return this.Store.Properties.FirstOrDefault(p => p.Name == name)?.Value;
            }
        }

        private OfflineStore ReadStore()
        {
            var fileName = this.OfflineFileName;
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return new OfflineStore();
            }

            return (OfflineStore)SerializationManager.LoadObjectFromFile(fileName, typeof(OfflineStore)) ?? new OfflineStore();
        }

        private void WriteStore()
        {
            var fileName = this.OfflineFileName;
            if (string.IsNullOrEmpty(fileName) || this.store == null)
            {
                return;
            }

            SerializationManager.SaveObjectToFile(fileName, this.store);
            this.store.IsDirty = false;
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// The content of an offline cache file.
        /// </summary>
        [Serializable]
        public class OfflineStore
        {
            [System.Xml.Serialization.XmlIgnore]
            public bool IsDirty { get; set; }

            public List<OfflineStoreItem> Items { get; set; } = new List<OfflineStoreItem>();

            public List<OfflineStoreProperty> Properties { get; set; } = new List<OfflineStoreProperty>();
        }

        /// <summary>
        /// An entry kept in an offline cache, with the change made offline and the original it replaces.
        /// </summary>
        [Serializable]
        public class OfflineStoreItem
        {
            public OfflineAction Action { get; set; }

            public string Data { get; set; }

            public string ID { get; set; }

            public string OriginalData { get; set; }
        }

        /// <summary>
        /// A named value kept in an offline cache.
        /// </summary>
        [Serializable]
        public class OfflineStoreProperty
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }
        #endregion
    }
}
