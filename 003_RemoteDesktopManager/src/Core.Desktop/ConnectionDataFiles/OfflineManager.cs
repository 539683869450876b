/*
 * Keeps a local offline cache for each connection data source and decides how much offline use is
 * allowed. OfflineMode and AllowOffline combine flag layers from the data source definition,
 * policy, repository, data source settings and custom security, and cache the result per data
 * source. GoOffline and GoOnline switch the current data source, and SyncOfflineChanges pushes
 * offline edits back after the user accepts or rejects them. Merge queues copies of connections
 * that a thread-pool worker started by the static constructor drains in batches into the offline
 * file. Log events raised while offline are written as encrypted files and replayed by
 * ProcessOfflineData once back online.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Attachments;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Security;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OfflineManager
    {
        /// <summary>
        /// Called when Offline was written to disk.
        /// </summary>
        public static event OfflineSaveEventHandler Saving;

        /// <summary>
        /// One offline engine per data source and repository, keyed "{DataSourceID}_{repository id
        /// in lower case}", or "{DataSourceID}__META" for the meta engine (two underscores because
        /// the format adds one before "_META"). InternalGetOfflineEngine is the only writer, under
        /// engineMappingsLock.
        /// </summary>
        private static readonly Dictionary<string, BaseOfflineEngine> engineMappings = new Dictionary<string, BaseOfflineEngine>();

        private static readonly object engineMappingsLock = new object();
        /// <summary>
        /// Holds the last OfflineMode computed while a data source was current and ready.
        /// AllowOffline prefers it over the persisted LastKnownOfflineMode, so data sources that
        /// are not current are answered without recomputing the layers.
        /// </summary>
        private static readonly Dictionary<BaseConnectionDataSource, OfflineMode> lastGoodKnownOfflineMode = new Dictionary<BaseConnectionDataSource, OfflineMode>();
        private static readonly object lastGoodKnownOfflineModeLock = new object();
        /// <summary>
        /// Work items produced by Merge. MergeThread consumes them in the background, and Close
        /// drains them on the calling thread.
        /// </summary>
        private static readonly BlockingQueue<OfflineActionSync> queue = new BlockingQueue<OfflineActionSync>();
        /// <summary>
        /// True only while SecurityManager.SetOfflineSecurityInfo runs inside LoadSecurity, so
        /// SetUserOverrides ignores any call made in that window.
        /// </summary>
        private static bool isLoadingSecurity;
        /// <summary>
        /// Suffix that keeps offline log file names apart when several are written within the same
        /// second. It starts at 1, grows by one per file and is never reset.
        /// </summary>
        private static int offlineOperationCounter = 1;

        /// <summary>
        /// Runs once, on first use of the class, so the merge worker is already waiting on the
        /// queue before the first Merge call can enqueue work.
        /// </summary>
        static OfflineManager()
        {
            AllowOfflineCheck = true;

            // The shared queue is passed as the work item state, and MergeThread casts it back.
            ThreadPool.QueueUserWorkItem(MergeThread, queue);
        }

        /// <summary>
        /// Gets a value indicating whether the OfflineManager is allowed to export.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow export]; otherwise, <c>false</c>.
        /// </value>
        public static bool AllowExport => false;

        /// <summary>
        /// When false, AllowOffline answers from the cached mode whenever that mode is known.
        /// OfflineMode then treats data source settings and custom security as
        /// ReadLiveWriteOffline, so they remove no bits.
        /// </summary>
        public static bool AllowOfflineCheck { get; set; }

        /// <summary>
        /// Gets a value indicating whether offline datasource edition is enable.
        /// </summary>
        public static bool AllowOfflineEdit
        {
            // Requires every bit of ReadLiveWriteOffline on the current data source, not just read
            // access.
            get { return ConnectionManager.DataSource != null && AllowOffline(OfflineMode.ReadLiveWriteOffline); }
        }

        public static BaseOfflineEngine CurrentOfflineEngine => ConnectionManager.DataSource?.OfflineEngine;

        /// <summary>
        /// Guard against re-entry into GoOffline. It is cleared in the outer finally block,
        /// whatever path GoOffline takes.
        /// </summary>
        public static bool IsGoingOffline { get; private set; }

        /// <summary>
        /// Kept apart from AllowExport because that property is fixed to false, while cache
        /// management depends only on the engine type.
        /// </summary>
        public static bool IsManageCacheSupported
        {
            get
            {
                // Worst case = live only, so Allow Export is OFF, this is why this is a separate property       
                var offlineEngineType = OfflineEngineType;

                // Goes through OfflineEngineType, so an unset option (None) counts as OpenMCDFv2
                // and returns true. Only other engine types, such as OpenMCDF, give false.
                return offlineEngineType == OfflineEngineType.OpenMCDFv2 || offlineEngineType == OfflineEngineType.Sqlite;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current datasource is in offline mode.
        /// </summary>
        public static bool IsOffline => ConnectionManager.DataSource != null && ConnectionManager.DataSource.IsOffline;

        /// <summary>
        /// True when online. When offline, it is true only if the full ReadLiveWriteOffline set is
        /// still allowed.
        /// </summary>
        public static bool IsOnlineOrWritableOffline => !IsOffline || AllowOffline(OfflineMode.ReadLiveWriteOffline);

        /// <summary>
        /// Goes through OfflineModeAvailable, so besides the mode check it needs an existing,
        /// unexpired offline file, or custom offline availability.
        /// </summary>
        public static bool IsSupported => ConnectionManager.DataSource != null && OfflineModeAvailable(ConnectionManager.DataSource);

        /// <summary>
        /// Set for the whole of SyncOfflineChanges. While it is true, further calls return at once
        /// and InternalHasOfflineChanges reports false.
        /// </summary>
        public static bool IsSyncingChanges { get; private set; }

        /// <summary>
        /// Gets the offline engine type.
        /// </summary>
        public static OfflineEngineType OfflineEngineType
        {
            get
            {
                // None means no engine was chosen in the options, and OpenMCDFv2 is used instead.
                // The same value picks the class that InternalGetOfflineEngine builds.
                var offlineEngineType = OptionManager.Options.OfflineEngineType;
                if (offlineEngineType != OfflineEngineType.None)
                {
                    return offlineEngineType;
                }

                return OfflineEngineType.OpenMCDFv2;
            }
        }

        /// <summary>
        /// Gets the offline mode. The user can only decrease the level from the policy and the datasource definition.
        /// </summary>
        public static OfflineMode OfflineMode
        {
            // Each layer is ANDed in, so a layer can only remove bits. A flag missing from the
            // policy, the definition, the repository, the settings or custom security is missing
            // from the result. For example, if the policy lacks the write bits, the data source
            // settings cannot restore them.
            get
            {
                if (ConnectionManager.DataSource == null)
                {
                    return OfflineMode.None;
                }

                var ds = ConnectionManager.DataSource;

                // Datasource definition -> First check if offline is supported per datasource type, otherwise, it's NONE
                var dataSourceDefinitionValue = ds.SupportOfflineMode ? OfflineMode.ReadLiveWriteOffline : OfflineMode.None;

                // Datasource definition -> Check configuration file definition regardless of the mode
                dataSourceDefinitionValue &= ds.OfflineMode;

                // Policy
                var valueFromPolicy = PolicyManager.Policy.OfflineMode;

                // Sets the current value based on the datasource definition and policy.
                var currentValueWithoutUserOption = valueFromPolicy & dataSourceDefinitionValue;

                // If the datasource is not ready, only the definition and the policy apply
                if (!ds.IsReady)
                {
                    // Before the data source is ready, the repository, settings and security are
                    // not consulted, so only the definition and policy bits are returned.
                    return currentValueWithoutUserOption;
                }

                // Check if repository is allowed offline
                const OfflineMode repositoryOfflineMode = OfflineMode.ReadLiveWriteOffline;
                // A missing repository counts as allowed offline. Only a repository that
                // explicitly disallows offline use removes every bit.
                var isRepositoryAllowedOffline = (ds.Repository == null || ds.Repository.IsAllowedOffline);
                var effectiveRepositoryOfflineMode = isRepositoryAllowedOffline ? repositoryOfflineMode : OfflineMode.None;

                // Datasource settings
                var valueFromDataSource = AllowOfflineCheck ? EngineCurrencyManager.DataSourceEngine.DataSourceSettings.OfflineMode : OfflineMode.ReadLiveWriteOffline;

                // Sets the current value based on the datasource settings
                var currentValueWithoutSecurity = (OfflineMode)((int)currentValueWithoutUserOption
                    & (int)effectiveRepositoryOfflineMode
                    & (int)valueFromDataSource);

                // Sets the current value based on the custom security
                // Only apply this when the datasource supports security, otherwise there is no support and security section is useless 
                var customValue = AllowOfflineCheck && ds.IsSecuritySupported ? SecurityManager.CustomSecurity.OfflineMode : OfflineMode.ReadLiveWriteOffline;
                // Custom security applies only when the data source supports security and checks
                // are enabled; otherwise ReadLiveWriteOffline is used, which removes nothing.
                var currentValue = (OfflineMode)((int)currentValueWithoutSecurity & (int)customValue);

                return currentValue;
            }
        }

        /// <summary>
        /// Gets the Offline Password.
        /// </summary>
        public static SecureString Password
        {
            // What is stored here is the hash that ChangeOfflineSecurity produced, not the typed
            // password. Without UseOfflinePassword, an empty SecureString is returned.
            get
            {
                // If we're not in security mode, the password is empty
                if (OptionManager.Options.OfflineSecurity != OfflineSecurity.UseOfflinePassword)
                {
                    return StringUtils.EmptySecureString;
                }

                return OptionManager.Options.OfflinePassword;
            }
        }

        /// <summary>
        /// Both pass-throughs return null when there is no current data source or it has no offline
        /// engine.
        /// </summary>
        public static string PrivateConnectionCacheID => CurrentOfflineEngine?.PrivateConnectionCacheID;

        public static string PrivateConnections => CurrentOfflineEngine?.PrivateConnections;
       
        /// <summary>
        /// Determines whether the specified mode is allowed offline.
        /// </summary>
        /// <param name="mode">The mode, default is Edit.</param>
        /// <returns>
        /// <c>true</c> if the specified mode is allowed offline; otherwise, <c>false</c>.
        /// </returns>
        public static bool AllowOffline(OfflineMode mode = OfflineMode.ReadWriteOffline)
        {
            // The default here is ReadWriteOffline, while the other overloads default to
            // ReadOffline, so a bare AllowOffline() is the stricter check on the current data
            // source.
            return AllowOffline(ConnectionManager.DataSource, mode);
        }

        /// <summary>
        /// A null engine becomes a null data source, which the main overload answers with false.
        /// </summary>
        public static bool AllowOffline(ConnectionEngine engine, OfflineMode mode = OfflineMode.ReadOffline, bool acceptUnknownLastKnownOfflineMode = true)
        {
            return AllowOffline(engine?.DataSource, mode, acceptUnknownLastKnownOfflineMode);
        }

        /// <summary>
        /// Determines whether the specified mode is allowed offline.
        /// </summary>
        /// <param name="dataSource">The data source definition</param>
        /// <param name="mode">The mode, default is ReadOffline.</param>
        /// <param name="acceptUnknownLastKnownOfflineMode">Sometimes 8 is okay as Allowed.</param>
        /// <returns>
        ///   <c>true</c> if the specified mode is allowed offline; otherwise, <c>false</c>.
        /// </returns>
        public static bool AllowOffline(BaseConnectionDataSource dataSource, OfflineMode mode = OfflineMode.ReadOffline, bool acceptUnknownLastKnownOfflineMode = true)
        {
            // A missing data source never allows offline use.
            if (dataSource == null)
            {
                return false;
            }

            // Starts from the persisted value and replaces it with the in-memory cached mode when
            // there is one, so the most recent computation in this process wins.
            var setting = dataSource.LastKnownOfflineMode;
            lock (lastGoodKnownOfflineModeLock)
            {
                if (lastGoodKnownOfflineMode.ContainsKey(dataSource))
                {
                    setting = lastGoodKnownOfflineMode[dataSource];
                }
            }

            // With checks disabled, any known mode is trusted without touching OfflineMode, which
            // would consult settings and security.
            if (!AllowOfflineCheck && setting != OfflineMode.Unknown)
            {
                // All requested bits must be present. Asking for ReadWriteOffline when the setting
                // lacks one of its bits gives false.
                return (setting & mode) == mode;
            }

            // For the current data source, the mode is always recomputed from the live layers
            // rather than taken from the cache.
            if (dataSource == ConnectionManager.DataSource)
            {
                setting = OfflineMode;

                // The result is cached and persisted only when it rests on complete information,
                // that is when checks are on and the data source is ready. Otherwise the
                // definition-and-policy-only value would overwrite a fuller one.
                if (AllowOfflineCheck && dataSource.IsReady)
                {
                    lock (lastGoodKnownOfflineModeLock)
                    {
                        lastGoodKnownOfflineMode.AddOrUpdate(dataSource, setting);

                        if (dataSource.LastKnownOfflineMode != setting)
                        {
                            dataSource.LastKnownOfflineMode = setting;
                            // Options are saved only when the value changes, so repeated checks do
                            // not rewrite the options file each time.
                            OptionManager.SaveOptions();
                        }
                    }

                    // When nothing is allowed offline any more, the stale offline file of the
                    // current data source is cleared.
                    if (setting == OfflineMode.None)
                    {
                        dataSource.OfflineEngine.ClearOfflineFile(false);
                    }
                }

                return (setting & mode) == mode;
            }

            // Data source that is not current and has a known cached mode: answer from the flags
            // without any live evaluation.
            if (setting != OfflineMode.Unknown)
            {
                return (setting & mode) == mode;
            }

            // The mode is unknown, so the data source's own capability decides, together with the
            // persisted value read again. acceptUnknownLastKnownOfflineMode lets an Unknown
            // persisted value pass.
            if (acceptUnknownLastKnownOfflineMode)
            {
                return dataSource.AllowOffline(mode)
                       && (dataSource.LastKnownOfflineMode == OfflineMode.Unknown || (dataSource.LastKnownOfflineMode & mode) == mode);
            }

            // Strict form: an Unknown persisted value refuses offline use even when the data
            // source itself supports it.
            return dataSource.AllowOffline(mode)
                   && dataSource.LastKnownOfflineMode != OfflineMode.Unknown
                   && (dataSource.LastKnownOfflineMode & mode) == mode;
        }

        /// <summary>
        /// Online, or not a document connection, always gives true. An offline document opens if
        /// embedded offline data exists, or if it is stored in the data source and not forced. For
        /// example, with a 10 MB limit, a 25 MB document and ForceOnMaxSize, force is true, so only
        /// embedded data lets it open.
        /// </summary>
        public static bool CanOpenDocumentInOfflineMode(Connection currentConnection, ConnectionEngine currentEngine)
        {
            if (!IsOffline)
            {
                return true;
            }

            if (currentConnection.ConnectionType != ConnectionType.Document)
            {
                return true;
            }

            // The limit is in megabytes, and the document size is converted with
            // FileManager.GetFileSizeInMB before comparing.
            var maxFileSizeInMB = currentEngine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize;
            var root = GetSynchronizeDocumentToOfflineMode(currentEngine, currentConnection);
            var force = (root == SynchronizeDocumentToOfflineMode.Never) ||
                            (FileManager.GetFileSizeInMB(currentConnection.Document.Size) > maxFileSizeInMB
                            && root == SynchronizeDocumentToOfflineMode.ForceOnMaxSize);

            return currentConnection.HasOfflineEmbeddedDataInfo || (currentConnection.Document.DocumentDataMode == DocumentDataMode.StoredInDataSource && !force);
        }

        /// <summary>
        /// The order of steps matters. The connection string and current offline password of every
        /// allowed data source are captured first, because ResetOfflinePassword later clears them.
        /// SavePassword then rewrites each file from that snapshot after the new options are saved.
        /// </summary>
        public static void ChangeOfflineSecurity(OfflineSecurity offlineSecurity, string offlinePassword, bool promptForPassword)
        {
            UIManager.ShowWaitProgress($"{MsgResources.ConfiguringOfflineDataSecuritySettings}...");
            try
            {
                var dataSources = DataSourceManager.DataSources.Where(ds => AllowOffline(ds)).Select(ds => new
                {
                    DataSource = ds,
                    ConnectionString = ConnectionString(ds),
                    OfflinePassword = ds.OfflinePassword
                }).ToList();

                // Hash the encryption password
                offlinePassword = UnsafeEncryptionManager.CreateHash(offlinePassword);

                // The prompt option is updated even when the mode and password are unchanged.
                OptionManager.Options.PromptForOfflineAccess = promptForPassword;

                if (OptionManager.Options.OfflineSecurity != offlineSecurity ||
                    StringUtils.FromSecureString(OptionManager.Options.OfflinePassword) != offlinePassword)
                {
                    OptionManager.Options.OfflineSecurity = offlineSecurity;
                    // A password is kept only for UseOfflinePassword; any other mode stores the
                    // empty SecureString.
                    OptionManager.Options.OfflinePassword = offlineSecurity == OfflineSecurity.UseOfflinePassword
                        ? offlinePassword.ToSecureString()
                        : StringUtils.EmptySecureString;
                }

                OptionManager.SaveOptions();

                // Resets every data source, while only the ones allowed offline are written back
                // below.
                DataSourceManager.DataSources.ForEach(ds => ds.ResetOfflinePassword());

                dataSources.ForEach(itm =>
                {
                    // Uses the values captured before the reset, so each allowed data source's
                    // file is saved with its previous offline password.
                    itm.DataSource.OfflineEngine.SavePassword(itm.ConnectionString, itm.OfflinePassword);
                });
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Clears the specified engine offline file and settings.
        /// </summary>
        public static void Clear(ConnectionEngine engine = null, bool clearDataSourceCache = true)
        {
            // With no engine given, the data source engine of EngineCurrencyManager is used.
            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            var ds = engine.DataSource;

            // Uses the ReadOffline default, so data sources without any offline right are left
            // alone.
            if (!AllowOffline(ds))
            {
                return;
            }

            // The engine is cleared even when clearDataSourceCache is false. PreloadConnections
            // relies on that mode to reset the engine while keeping the cache identity.
            engine.OfflineEngine.ClearEngine();

            if (!clearDataSourceCache)
            {
                return;
            }

            // A null cache ID and a new 8-byte version drop the data source's cached identity
            // along with the engine.
            ds.ConnectionCacheID = null;
            ds.ConnectionCacheVersion = new byte[8];
        }

        public static void ClearAllOfflineFiles()
        {
            UIManager.ShowWaitProgress(MsgResources.ClearingOfflineData);

            try
            {
                // ClearOfflineFile also follows each data source to its private vault, so personal
                // vault files are cleared too.
                DataSourceManager.DataSources.Where(ds => AllowOffline(ds)).ToList().ForEach(ClearOfflineFile);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Returns true when there is no data source, no file, or the file was deleted and
        /// recreated. Returns false after two IOExceptions, and in that case the path is recorded
        /// in DeleteOnStartUp. Any other exception is reported and rethrown.
        /// </summary>
        public static bool ClearCache(BaseConnectionDataSource dataSource, Action<string> report = null)
        {
            if (dataSource == null)
            {
                return true;
            }

            LogManager.LogDebug($"Clear cache: {dataSource.Name} [{dataSource.DataSourceType}]");

            var fileName = OfflineFileName(dataSource.OfflineEngine);

            if (!File.Exists(fileName))
            {
                LogOrReport($"ClearCache - File does not exist ({fileName})", report);
                return true;
            }

            // Two attempts: one IOException, usually a file still locked, gets exactly one retry.
            var retry = 2;
            var clear = false;

            while (retry > 0)
            {
                try
                {
                    // Release the resources so we don't have to call Dispose, releasing the resources is done first in clearengine
                    dataSource.OfflineEngine.ReleaseResources();

                    // Give time to the file system to release the database
                    Thread.Sleep(100);
                    // A forced collection and pending finalizers, between short sleeps, let
                    // handles held by unreachable objects close before the file is deleted.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(100);

                    // The file is deleted, the engine is cleared, and then Initialize(true)
                    // creates a new empty file, so the data source keeps a usable cache.
                    dataSource.OfflineEngine.ClearOfflineFile(true);
                    dataSource.OfflineEngine.ClearEngine();

                    LogOrReport("ClearCache - Offline file has been deleted, recreating new file", report);
                    retry = 0;
                    clear = true;
                    dataSource.OfflineEngine.Initialize(true);
                }
                catch (IOException ex)
                {
                    // IOException: The process cannot access the file '.*' because it is being used by another process.
                    LogOrReport($"ClearCache - { fileName }", report);
                    LogOrReport(ex, report);
                    retry--;
                }
                catch (Exception ex)
                {
                    LogOrReport($"ClearCache - { fileName }", report);
                    LogOrReport(ex, report);
                    throw;
                }
            }

            if (clear)
            {
                return true;
            }

            // The path is added only once, however often the clear fails.
            if (OptionManager.Options.DeleteOnStartUp.Contains(fileName))
            {
                return false;
            }

            OptionManager.Options.DeleteOnStartUp.Add(fileName);
            OptionManager.SaveOptions();
            return false;
        }

        /// <summary>
        /// Clears the offline file of the DataSource and all the associated PV.
        /// </summary>
        public static void ClearOfflineFile(BaseConnectionDataSource dataSource = null)
        {
            // Defaults to the current data source.
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            // Walks from a data source to its private vault data source. It stops when a link is
            // not allowed offline, after a private vault data source, or when no vault exists.
            do
            {
                if (!AllowOffline(dataSource))
                {
                    return;
                }

                // The cache is reset and the engine initialized before the file is deleted, so the
                // delete acts on an engine bound to its file.
                dataSource.ResetConnectionCache();
                dataSource.OfflineEngine.Initialize();

                // Custom offline data sources keep their storage. Only their connection cache is
                // reset.
                if (!dataSource.IsCustomOffline)
                {
                    dataSource.OfflineEngine.ClearOfflineFile(true);
                    dataSource.OfflineEngine.ClearEngine();
                }

                if (dataSource.PrivateVaultMode)
                {
                    return;
                }

                dataSource = PrivateConnectionManager.GetPrivateDataSource(dataSource);
            } while (dataSource != null);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public static void Close()
        {
            try
            {
                UIManager.ShowWaitProgress(MsgResources.SavingOfflineFile);

                // quitOnEmpty makes ProcessQueue dequeue everything pending, flush it grouped by
                // engine on this thread and then return, so queued merges reach disk before exit.
                ProcessQueue(queue, true);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Compares the offline password with the current stored password.
        /// </summary>
        /// <returns></returns>
        public static bool CompareAndMigrateOfflinePassword(SecureString password)
        {
            // The entered password is hashed with the same function ChangeOfflineSecurity used, so
            // it can be compared with the stored hash as a plain string.
            var hash = UnsafeEncryptionManager.CreateHash(password.FromSecureString());
            var offlinePasswordHash = OptionManager.Options.OfflinePassword.FromSecureString();

            return hash == offlinePasswordHash;
        }

        /// <summary>
        /// Compares cache id's.
        /// </summary>
        /// <returns>true when they are equals.</returns>
        public static bool CompareCacheID(string originalId, string currentId)
        {
            // Case-insensitive ordinal comparison. Two nulls are equal, but null and an empty
            // string are not.
            return string.Equals(originalId, currentId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the connection string of the offline engine.
        /// </summary>
        public static string ConnectionString(BaseConnectionDataSource dataSource)
        {
            // Null data source gives null.
            return dataSource?.OfflineEngine.ConnectionString;
        }

        public static bool DiagnoseOfflineCache(BaseConnectionDataSource dataSource)
        {
            // Only Sqlite and OpenMCDFv2 open a diagnostic view; any other engine type does
            // nothing. Every path returns true.
            switch (OfflineEngineType)
            {
                case OfflineEngineType.Sqlite:
                    ShowDiagnoseSQLiteOfflineCache(dataSource, true);
                    break;

                case OfflineEngineType.OpenMCDFv2:
                    ShowDiagnoseMCDFOfflineCache(dataSource);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Gets the DataSource settings stored in the offline file.
        /// </summary>
        public static DataSourceSettings GetDataSourceSettings(ConnectionEngine engine)
        {
            // Null is returned when there is no data source, no offline file, no ReadOffline
            // right, or no stored settings.
            var ds = engine?.DataSource;

            if (ds == null)
            {
                return null;
            }

            if (!OfflineFileExists(ds.OfflineEngine))
            {
                return null;
            }

            if (!AllowOffline(ds, OfflineMode.ReadOffline))
            {
                return null;
            }

            using (DebugStopwatchManager.Create("OfflineManager.GetDataSourceSettings"))
            {
                // Must be initiated because we access it in async mode
                ds.OfflineEngine.Initialize();

                var data = ds.OfflineEngine.GetDataSourceSettings();

                if (string.IsNullOrEmpty(data))
                {
                    return null;
                }

                try
                {
                    return SerializationManager.LoadObjectFromString<DataSourceSettings>(data);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                    // Unreadable settings are logged and replaced with defaults, so callers get a
                    // non-null object rather than an exception.
                    return new DataSourceSettings();
                }
            }
        }

        /// <summary>
        /// Gets the offline engine bound to the repository id 00000000-0000-0000-0000-000000000000
        /// </summary>
        public static BaseOfflineEngine GetMetaOfflineEngine(BaseConnectionDataSource dataSource)
        {
            // The clone keeps the caller's data source untouched. Its RepositoryID is changed, and
            // metaEngine makes the mapping key ignore the repository altogether.
            dataSource = dataSource.Clone();
            dataSource.RepositoryID = RepositoryManager.DefaultRepositoryID.ToString();
            return InternalGetOfflineEngine(dataSource.Engine, true);
        }

        /// <summary>
        /// Gets the edits when we are off, in all engines.
        /// </summary>
        public static List<OfflineChange> GetOfflineEdits(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create("GetOfflineEdits"))
            {
                ConnectionEngine openedPrivateEngine = null;

                // When called with a private vault engine, the edits are read from its parent, and
                // the vault engine is kept for the second pass.
                if (engine.DataSource.PrivateVaultMode)
                {
                    openedPrivateEngine = engine;
                    engine = engine.DataSource.PrivateVaultParentDataSource.Engine;
                }

                var results = engine.DataSource.OfflineEngine.GetOfflineEdits();

                // Every change is stamped with its engine and repository, because
                // SyncOfflineChanges later groups by engine and matches live connections by
                // engine.
                results.ForEach(c =>
                {
                    c.Engine = engine;
                    c.RepositoryName = engine.DataSource?.Repository?.Name;
                    c.RepositoryID = engine.DataSource?.RepositoryID;
                    c.Offline.RepositoryID = c.RepositoryID;
                });

                if (openedPrivateEngine == null)
                {
                    // From the parent engine, the private vault is looked up. It is null when the
                    // data source has none.
                    openedPrivateEngine = PrivateConnectionManager.GetPrivateDataSource(engine.DataSource)?.Engine;
                }

                if (openedPrivateEngine == null)
                {
                    return results;
                }

                var pvResults = openedPrivateEngine.DataSource.OfflineEngine.GetOfflineEdits();

                if (ArrayUtils.IsNullOrEmpty(pvResults))
                {
                    return results;
                }

                // Private vault changes are labelled with the personal vault caption and appended
                // after the main changes.
                pvResults.ForEach(c =>
                {
                    c.Engine = openedPrivateEngine;
                    c.RepositoryName = UIResources.gbPersonalVault;
                    c.RepositoryID = openedPrivateEngine.DataSource.RepositoryID;
                    c.Offline.RepositoryID = c.RepositoryID;
                });

                results.AddRange(pvResults);
                return results;
            }
        }

        /// <summary>
        /// Gets the offline engine without any side effect (ex: not modifying the datasource)
        /// </summary>
        public static BaseOfflineEngine GetOfflineEngine(ConnectionEngine engine)
        {
            return InternalGetOfflineEngine(engine);
        }

        /// <summary>
        /// Gets the offline repositories.
        /// </summary>
        public static RepositoryEntity[] GetOfflineRepositories()
        {
            var fileName = FileManager.RepositoriesFileName;
            // A missing file gives an empty array rather than null.
            return !File.Exists(fileName)
                ? new RepositoryEntity[0]
                : (RepositoryEntity[])SerializationManager.LoadObjectFromFile(fileName, typeof(RepositoryEntity[]));
        }

        /// <summary>
        /// Resolution order: a missing engine or connection gives Never. Documents not stored in
        /// the database or data source give Never. Then the connection's own setting is used, then
        /// inherited groups, then the root. Unrecognised values give Never.
        /// </summary>
        public static SynchronizeDocumentToOfflineMode GetSynchronizeDocumentToOfflineMode(ConnectionEngine engine, Connection connection)
        {
            if (engine == null)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            if (connection == null)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            // This settings is not per document, per folder, etc...
            if (connection.Document.DocumentDataMode != DocumentDataMode.StoredInDatabase && connection.Document.DocumentDataMode != DocumentDataMode.StoredInDataSource)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            var result = connection.Security.SynchronizeDocumentToOfflineMode;

            // Check from a group level
            if (result == SynchronizeDocumentToOfflineMode.Inherited)
            {
                var inherists = engine.GetInheritedGroups(connection);

                // Inherited groups are scanned from the last index down, and the first one that is
                // not Inherited wins. For example, with [A: Forced, B: Inherited], B is skipped
                // and Forced is returned.
                for (var i = inherists.Length - 1; i > -1; i--)
                {
                    var item = inherists[i];

                    if (item == null)
                    {
                        continue;
                    }

                    result = item.Security.SynchronizeDocumentToOfflineMode;
                    if (result != SynchronizeDocumentToOfflineMode.Inherited)
                    {
                        break;
                    }
                }
            }

            switch (result)
            {
                case SynchronizeDocumentToOfflineMode.Default:
                case SynchronizeDocumentToOfflineMode.Inherited:
                    // Default, or Inherited all the way up, defers to the root setting, where
                    // Default means Never.
                    return RootSynchronizeDocumentToOfflineMode(engine);
                case SynchronizeDocumentToOfflineMode.Never:
                case SynchronizeDocumentToOfflineMode.Forced:
                case SynchronizeDocumentToOfflineMode.ForceOnMaxSize:
                    return result;
                default:
                    return SynchronizeDocumentToOfflineMode.Never;
            }
        }

        /// <summary>
        /// Switches the specified engine to offline mode.
        /// </summary>
        public static void GoOffline(ConnectionEngine engine, bool refresh = true)
        {
            // Silently ignored without a data source, or while another GoOffline call is in
            // progress.
            if (engine?.DataSource == null)
            {
                return;
            }

            if (IsGoingOffline)
            {
                return;
            }

            var ds = engine.DataSource;
            IsGoingOffline = true;

            try
            {
                // Writing offline is required, not just reading.
                if (!AllowOffline(ds, OfflineMode.ReadWriteOffline))
                {
                    return;
                }

                try
                {
                    // A GoOnline in progress is undone by marking the data source offline again.
                    // refresh is forced true so the finally block redraws the UI.
                    if (ds.IsGoingOnline)
                    {
                        ds.IsOffline = true;
                        ds.IsGoingOnline = false;
                        refresh = true;
                        return;
                    }

                    // Security is loaded from the offline file before the password prompt so that
                    // the offline user and hash are in place.
                    LoadSecurity(ds);

                    if (Kernel.OptionService.Options.OfflineSecurity == OfflineSecurity.UseOfflinePassword && Kernel.OptionService.Options.PromptForOfflineAccess)
                    {
                        var attempts = 0;
                        var validated = false;

                        // Up to three attempts. Cancelling the dialog returns without
                        // disconnecting, while three wrong passwords fall through to
                        // GoDisconnected.
                        do
                        {
                            if (!ShowOfflinePassword(out var password))
                            {
                                return;
                            }

                            if (CompareAndMigrateOfflinePassword(password))
                            {
                                validated = true;
                                break;
                            }

                            attempts++;
                        } while (attempts < 3);

                        if (!validated)
                        {
                            GoDisconnected();
                            return;
                        }
                    }

                    Kernel.ConnectionService.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(ds);

                    // When supported, the data source checks its offline password against the
                    // security info stored in the offline file. Failure counts as a user cancel
                    // and the UI is not refreshed.
                    if (ds.Security.IsOfflinePasswordValidationSupported && !ds.Security.ValidateOfflinePassword(InternalLoadSecurity(ds)))
                    {
                        ds.UserCancelled = true;
                        refresh = false;
                        return;
                    }

                    var twoFactor = ds.GetResolvedTwoFactorInfo();
                    // With the setting on, going offline is refused when no two-factor info
                    // resolves, or when two-factor is configured and the prompt fails. A resolved
                    // type of None passes.
                    if (Kernel.ConnectionService.DataSourceSettings.PromptForTwoFactorBeforeGoingOffline
                        && (twoFactor == null || (twoFactor.AuthenticationType != TwoFactorAuthenticationType.None && !ds.PromptForTwoFactorBeforeGoingOffline())))
                    {
                        ds.UserCancelled = true;
                        refresh = false;
                        return;
                    }

                    // The data source is marked offline and ready before its Offline object
                    // switches, and the time-based access check then runs against the offline
                    // engine's user.
                    ds.IsOffline = true;
                    ds.IsReady = true;
                    ds.Offline.GoOffline();

                    if (!SecurityManager.VerifyUserTimeBasedAccess(GetOfflineEngine(ds.Engine).User))
                    {
                        // Access refused: the user is told, UserCancelled is set and the access
                        // timer is not started.
                        Kernel.UIService.ShowMessage(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
                        ds.UserCancelled = true;
                        return;
                    }

                    SecurityManager.TimeBasedAccessTimer.Start();

                    // Either auto-lock setting triggers a logoff, but only if a user is logged in.
                    if ((ds.Engine.DataSourceSettings.AutoLockOnGoOffline == DefaultBoolean.True || ds.Engine.DataSourceSettings.AutoLockGoOfflineIfAvailable == DefaultBoolean.True)
                        && Kernel.DataSourceService.DataSource.IsLogged)
                    {
                        Kernel.ConnectionService.Logoff();
                    }
                }
                finally
                {
                    // Set on every path, including cancels, so the connection service is never
                    // left waiting.
                    Kernel.ConnectionService.IsReady = true;

                    if (refresh)
                    {
                        // Repository and views are refreshed through ThreadManager.Invoke because
                        // they touch the main form.
                        ThreadManager.Invoke(() =>
                        {
                            RepositoryManager.Refresh(false);
                            Kernel.UIService.FrmMain.RefreshDataSources();
                            ((IConnectionSource)Kernel.UIService.FrmMain).RefreshView(false);
                        }, false, false);
                    }

                    UpdateControlState();
                }
            }
            finally
            {
                IsGoingOffline = false;
            }
        }

        /// <summary>
        /// Goes the offline from exception.
        /// </summary>
        public static bool GoOfflineFromException()
        {
            // Already offline counts as success.
            if (IsOffline)
            {
                return true;
            }

            // Needs an existing, unexpired offline file, not just the rights.
            if (!IsSupported)
            {
                return false;
            }
            
            var ds = ConnectionManager.DataSource;
            var engine = ds?.Engine;

            if (engine == null)
            {
                return false;
            }

            // If the server answers a ping, the exception was not a connectivity failure, so
            // offline mode is not offered.
            if (ds.SupportPingOnline && ds.PingOnline())
            {
                return false;
            }

            // Since 2FA, we need to prompt for it if it's enabled and the datasource settings, which are known after the login, is active
            var twoFactor = ds.GetResolvedTwoFactorInfo();
            // Going offline here would skip a required two-factor prompt, so the exception is left
            // to the caller.
            if (twoFactor != null && twoFactor.AuthenticationType != TwoFactorAuthenticationType.None && engine.DataSourceSettings.PromptForTwoFactorBeforeGoingOffline)
            {
                return false;
            }

            if (!UIManager.ShowConfirmationMessage(MsgResources.UnableToConnectGoOffline))
            {
                return false;
            }

            // Returns true once the user agreed, even if GoOffline itself declined or was
            // cancelled.
            GoOffline(engine);
            return true;
        }

        /// <summary>
        /// Switches the specified data source back to online mode and synchronizes the offline changes.
        /// </summary>
        public static void GoOnline(BaseConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            if (dataSource == null)
            {
                return;
            }

            // Nothing to do for a data source that is already online.
            if (!dataSource.IsOffline)
            {
                return;
            }

            // The data source must be reachable before any offline state is changed.
            if (!Kernel.DataSourceService.IsDataSourceOnline(dataSource))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheDataSourceIsOffline, false);
                return;
            }

            try
            {
                // IsGoingOnline lets a GoOffline started during the sync turn the data source back
                // offline instead of running the full offline sequence.
                dataSource.IsGoingOnline = true;
                dataSource.UserCancelled = false;
                // The offline engine's data source is marked online before the sync, so the sync
                // runs against live data. It is marked offline again if the user cancels.
                dataSource.OfflineEngine.DataSource.IsOffline = false;
                dataSource.Offline.GoOnline();

                // Edits of the parent and of its private vault are collected together and synced
                // in one dialog.
                SyncOfflineChanges(GetOfflineEdits(dataSource.Engine));

                Kernel.UIService.FrmMain.LoadAllConnectionView(true);
                Kernel.UIService.FrmMain.RefreshDataSources();
            }
            finally
            {
                dataSource.IsGoingOnline = false;
                UpdateControlState();
            }
        }

        /// <summary>
        /// DataSource needs the offline file to be set in the connectionstring before we can query it.
        /// </summary>
        public static bool HasEngine(BaseConnectionDataSource dataSource)
        {
            // False when the data source, its offline engine or the engine's storage is missing.
            return dataSource?.OfflineEngine?.Exists ?? false;
        }

        /// <summary>
        /// Determines whether the specified engine has offline changes.
        /// </summary>
        /// <returns></returns>
        public static bool HasOfflineChanges(ConnectionEngine engine)
        {
            using (DebugStopwatchManager.Create("HasOfflineChanges"))
            {
                if (engine == null)
                {
                    return false;
                }

                // Only engines whose mode is exactly ReadLiveWriteOffline can hold offline edits.
                if (engine.OfflineMode != OfflineMode.ReadLiveWriteOffline)
                {
                    return false;
                }

                ConnectionEngine pvEngine;

                // Check if we don't have any private changes
                if (engine.DataSource.PrivateVaultMode)
                {
                    pvEngine = engine;
                    engine = engine.DataSource.PrivateVaultParentDataSource.Engine;
                }
                else
                {
                    pvEngine = PrivateConnectionManager.GetPrivateDataSource(engine.DataSource)?.Engine;
                }

                return InternalHasOfflineChanges(engine) ||
                    InternalHasOfflineChanges(pvEngine);
            }
        }

        /// <summary>
        /// Loads the security, must be call before a SaveMeta since the security seems to be reset by sqlite connection but not msaccess.
        /// </summary>
        public static bool LoadSecurity(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }

            // Private vault and custom offline data sources carry no offline security of their
            // own, so they report success without loading anything.
            if (dataSource.PrivateVaultMode)
            {
                return true;
            }

            if (dataSource.IsCustomOffline)
            {
                return true;
            }
            
            // The repository is loaded first, so that OfflineMode and the security checks see the
            // repository stored offline.
            InternalLoadRepository(dataSource);

            var securityInfo = InternalLoadSecurity(dataSource);

            // No stored security info, or an unreadable one, makes the load fail.
            if (securityInfo == null)
            {
                if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineSecurity))
                {
                    ProfileManager.LogDebug("Not offline security was found, return false");
                }

                return false;
            }

            if (OptionManager.Options.IsDebugLevel(DebugLevel.OfflineSecurity))
            {
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("Offline Security Info"));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">>>>>>>>>>>>>>>>>>>>>"));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanAdd: {0}", securityInfo.CanAdd));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanDelete: {0}", securityInfo.CanDelete));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("CanEdit: {0}", securityInfo.CanEdit));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">   GroupInfos:"));

                if (!ArrayUtils.IsNullOrEmpty(securityInfo.GroupInfos))
                {
                    securityInfo.GroupInfos.ForEach(v => ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("    {0}", v)));
                }

                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("IsAdministrator: {0}", securityInfo.IsAdministrator));
                // The offline hash is never written to the log, only whether it is empty.
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("OfflineHash: {0}", string.IsNullOrEmpty(securityInfo.OfflineHash) ? "<empty>" : "***"));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("OfflineUser: {0}", securityInfo.OfflineUser));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">   SecurityValues:"));

                if (!ArrayUtils.IsNullOrEmpty(securityInfo.SecurityValues))
                {
                    securityInfo.SecurityValues.ForEach(v => ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("    {0}", v)));
                }

                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("UserInfoID: {0}", securityInfo.UserInfoID));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage("UserOverrideString: {0}", securityInfo.UserOverrideString));
                ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(">>>>>>>>>>>>>>>>>>>>>"));

            }

            if (dataSource.OfflineEngine != null)
            {
                // Hash and user are copied onto the engine, where DoSave reads them back when it
                // writes the security info again.
                dataSource.OfflineEngine.OfflineHash = securityInfo.OfflineHash;
                dataSource.OfflineEngine.OfflineUserName = securityInfo.OfflineUser;
            }

            // The flag makes SetUserOverrides ignore calls while the offline security is applied.
            isLoadingSecurity = true;

            try
            {
                SecurityManager.SetOfflineSecurityInfo(securityInfo);
            }
            finally
            {
                isLoadingSecurity = false;
            }

            if (dataSource.OfflineEngine == null)
            {
                return true;
            }
            
            // An expired cache is cleared, together with its private vault, and reported as a
            // failed load.
            if (!dataSource.OfflineEngine.IsExpired)
            {
                return true;
            }

            ClearOfflineFile(dataSource);

            return false;
        }

        /// <summary>
        /// Needs ReadWriteOffline on the current data source. The entry is written as an encrypted
        /// file in the offline data folder and replayed by ProcessOfflineData once online.
        /// </summary>
        public static void LogConnectionClosed(LogConnectionClosedInfo logConnectionClosedInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logConnectionClosedInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type ConnectionInformation and replayed through
        /// LogManager.LogConnectionInformation.
        /// </summary>
        public static void LogConnectionInformation(LogConnectionInformationInfo logConnectionInformationInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logConnectionInformationInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type ConnectionOpened, with the prompt, result ID and open mode added by the
        /// matching ToOfflineData overload.
        /// </summary>
        public static void LogConnectionOpened(LogConnectionOpenedInfo logConnectionOpenedInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logConnectionOpenedInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type CredentialsSentToPlugin. On replay, the stored Connection is passed
        /// directly to LogManager.
        /// </summary>
        public static void LogCredentialsSentToPlugin(LogCredentialsSentToPluginInfo logCredentialsSentToPluginInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logCredentialsSentToPluginInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type MacroScriptToolExecution, with its message and comment.
        /// </summary>
        public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo logMacroScriptToolExecutionInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logMacroScriptToolExecutionInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type VPNDisconnected.
        /// </summary>
        public static void LogVPNClosed(LogVPNClosedInfo logVpnClosedInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logVpnClosedInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Stored with type VPNConnected.
        /// </summary>
        public static void LogVPNOpened(LogVPNOpenedInfo logVpnOpenedInfo)
        {
            if (!AllowOffline(OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var offlineData = ToOfflineData(logVpnOpenedInfo);
            SaveOfflineData(offlineData);
        }

        /// <summary>
        /// Merges the specified connections.
        /// </summary>
        /// <param name="engine">The ConnectionEngine.</param>
        /// <param name="connections">The connections.</param>
        public static void Merge(ConnectionEngine engine, Connection[] connections)
        {
            // Empty input, a missing data source, custom offline storage or no ReadOffline right
            // all skip the merge.
            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                return;
            }

            if (engine?.DataSource == null)
            {
                return;
            }

            if (engine.DataSource.IsCustomOffline)
            {
                return;
            }

            if (!AllowOffline(engine.DataSource))
            {
                return;
            }

            // The engine is initialized on the caller's thread, before the worker picks up the
            // item.
            engine.DataSource.OfflineEngine.Initialize();

            // Copies are queued, so later changes to the caller's connections do not leak into the
            // batch, and the worker can dispose them after saving.
            connections = connections.Select(c => c.Copy()).ToArray();

            var args = new OfflineActionSync
            {
                Connections = connections,
                Engine = engine
            };

            // Only enqueues; ProcessQueue writes the data later, grouped with other items for the
            // same engine.
            queue.Enqueue(args);
        }

        /// <summary>
        /// Merges the specified connection.
        /// </summary>
        /// <param name="engine">The ConnectionEngine.</param>
        /// <param name="connection">The connection.</param>
        public static void Merge(ConnectionEngine engine, Connection connection)
        {
            // Single-connection form with the same guards, copy and queueing as the array
            // overload.
            if (connection == null)
            {
                return;
            }

            if (engine?.DataSource == null)
            {
                return;
            }

            if (engine.DataSource.IsCustomOffline)
            {
                return;
            }

            if (!AllowOffline(engine.DataSource))
            {
                return;
            }

            engine.DataSource.OfflineEngine.Initialize();

            connection = connection.Copy();

            var args = new OfflineActionSync
            {
                Connections = new[]
                {
                    connection
                },
                Engine = engine
            };

            queue.Enqueue(args);
        }

        /// <summary>
        /// Offlines the file exists.
        /// </summary>
        public static bool OfflineFileExists(BaseOfflineEngine offlineEngine)
        {
            return File.Exists(OfflineFileName(offlineEngine));
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <returns></returns>
        public static string OfflineFileName(BaseConnectionDataSource dataSource)
        {
            return dataSource == null ? null : OfflineFileName(dataSource.OfflineEngine);
        }

        /// <summary>
        /// Gets the offline file size.
        /// </summary>
        public static long OfflineFileSize(BaseConnectionDataSource dataSource)
        {
            // Zero for a null data source or one not allowed offline.
            return dataSource == null
                ? 0L
                : AllowOffline(dataSource)
                    ? FileUtils.GetFileSize(OfflineFileName(dataSource.OfflineEngine))
                    : 0;
        }

        /// <summary>
        /// Check if offline mode is possible and data source connection cache file is not expired.
        /// </summary>
        public static bool OfflineModeAvailable(BaseConnectionDataSource dataSource, bool acceptUnknownLastKnownOfflineMode = true, string repositoryID = null)
        {
            if (dataSource == null)
            {
                return false;
            }

            // To check another repository, the data source is cloned and its RepositoryID changed,
            // and the original LastKnownOfflineMode is put back on the clone so AllowOffline
            // judges it by that value.
            if (!string.IsNullOrEmpty(repositoryID) && dataSource.RepositoryID != repositoryID)
            {
                var original = dataSource.LastKnownOfflineMode;
                dataSource = dataSource.Clone();
                dataSource.RepositoryID = repositoryID;
                dataSource.LastKnownOfflineMode = original;
            }

            // Requires write access offline. acceptUnknownLastKnownOfflineMode is passed on, so
            // callers choose whether an unknown mode counts as allowed.
            if (!AllowOffline(dataSource, OfflineMode.ReadWriteOffline, acceptUnknownLastKnownOfflineMode))
            {
                return false;
            }
            
            if (dataSource.IsCustomOffline)
            {
                // Custom offline data sources report their own availability instead of a file
                // check.
                return dataSource.IsCustomOfflineModeAvailable;
            }

            return OfflineFileExists(dataSource.OfflineEngine) && !dataSource.OfflineEngine.IsExpired;
        }

        /// <summary>
        /// Preloads the connections.
        /// </summary>
        public static IEnumerable<Connection> PreloadConnections(BaseConnectionDataSource dataSource)
        {
            // An empty sequence covers a null data source, no ReadOffline right, a missing file or
            // failed security.
            if (dataSource == null)
            {
                return Array.Empty<Connection>();
            }

            if (!AllowOffline(dataSource))
            {
                return Array.Empty<Connection>();
            }

            // Missing file: the engine and the data source's cache ID and version are reset.
            if (!OfflineFileExists(dataSource.OfflineEngine) && !dataSource.IsCustomOffline)
            {
                Clear(dataSource.Engine);
                return Array.Empty<Connection>();
            }

            // The file exists, so only the engine is reset; the cache ID and version are
            // overwritten from the file just below.
            Clear(dataSource.Engine, false);

            if (!SecurityManager.LoadOfflineSecurity(dataSource))
            {
                return Array.Empty<Connection>();
            }

            dataSource.OfflineEngine.Initialize();
            // The data source takes the version and cache ID stored in the file.
            dataSource.ConnectionCacheVersion = dataSource.OfflineEngine.Version;
            dataSource.ConnectionCacheID = dataSource.OfflineEngine.CacheID.ToString();

            var connections = dataSource.OfflineEngine.LoadConnectionsFromOfflineFile()?.ToList();

            if (connections == null)
            {
                // A null load result returns null, unlike the other failure paths.
                return null;
            }

            // In a private vault data source, every non-template connection and its children are
            // forced private and into the vault's repository.
            if (dataSource.PrivateVaultMode)
            {
                // All connections should be private in a PV datasource.
                foreach (var c in connections.Where(c => c.IsTemplate == false))
                {
                    c.RepositoryID = dataSource.RepositoryID;
                    c.IsPrivate = true;

                    if (c.Children == null)
                    {
                        continue;
                    }

                    c.Children.Where(c2 => c2.IsPrivate == false).ForEach(c2 => c2.IsPrivate = true);
                }
            }

            // Templates always move to the global repository and are made public, even when loaded
            // from a private vault.
            foreach (var t in connections.Where(c => c.IsTemplate))
            {
                t.RepositoryID = RepositoryManager.GlobalRepositoryID.ToString();
                t.IsPrivate = false;
            }

            var loaded = connections.ToList();
            dataSource.Offline.PrepareConnections(loaded);

            return loaded;
        }

        public static void ProcessOfflineData()
        {
            // Replay happens only online, with ReadWriteOffline allowed on the current data
            // source.
            if (IsOffline)
            {
                return;
            }

            if (!AllowOffline())
            {
                return;
            }

            var offlineDataFileNames = FileManager.GetOfflineDataFileNames();

            using (DebugStopwatchManager.Create("OfflineManager.ProcessOfflineData"))
            {
                // Each file is replayed on its own. A file that throws is logged and deleted so
                // that it is not retried on every call.
                foreach (var file in offlineDataFileNames)
                {
                    try
                    {
                        ProcessOfflineFile(file);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e, false);
                        LogManager.LogDebug($"File: {file}", DebugLevel.Diagnostic);

                        DeleteOfflineFile(file);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the connection from the offline data source.
        /// </summary>
        public static void RemoveConnection(BaseConnectionDataSource dataSource, Connection connection)
        {
            dataSource?.OfflineEngine.Remove(connection);
        }

        /// <summary>
        /// Resets the current engine caches and deletes the offline file.
        /// </summary>
        public static void Reset(BaseConnectionDataSource dataSource)
        {
            // No null check: a null data source or engine throws here.
            dataSource.OfflineEngine.ClearOfflineFile(false);
            dataSource.OfflineEngine.ClearEngine();
        }

        /// <summary>
        /// Revert offline changes. (And removes them from the undo buffer of the Offline Engine).
        /// </summary>
        public static void RevertChanges(OfflineRollback rollback, List<OfflineChange> changes)
        {
            // Without an offline engine to roll back, nothing happens, not even the version
            // restore.
            if (rollback?.OfflineEngine == null)
            {
                return;
            }

            if (changes != null)
            {
                // Changes are optional. With null, only the version and, for a non-vault engine,
                // the vault and overrides are restored.
                rollback.OfflineEngine.RollbackChanges(changes);
            }

            // The version, vault content and overrides come from the values held in the
            // OfflineRollback built in SyncOfflineChanges.
            rollback.OfflineEngine.SetVersion(rollback.Version);

            // Private vault engines hold no nested vault or user overrides, so they stop here.
            if (rollback.Engine.DataSource.PrivateVaultMode)
            {
                return;
            }

            rollback.OfflineEngine.SetPrivateVault(rollback.PrivateConnections, rollback.PrivateVaultCacheID, rollback.PrivateVaultCacheIDOriginal);
            rollback.OfflineEngine.SetUserOverrides(rollback.UserOverrides, rollback.UserOverridesHash, rollback.UserOverridesHashOriginal);
        }

        /// <summary>
        /// Saves the offline information of the data source in the background.
        /// </summary>
        public static void Save(BaseConnectionDataSource dataSource)
        {
            // DoSave runs on a thread-pool thread, and any exception is logged silently instead of
            // reaching the caller.
            ThreadPool.QueueUserWorkItem(item =>
            {
                try
                {
                    DoSave(item);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }, dataSource);
        }

        public static void SaveOfflineRepositories(RepositoryEntity[] entities)
        {
            if (entities == null)
            {
                // Null is saved as an empty array, so the repositories file always holds a valid
                // array.
                entities = new RepositoryEntity[0];
            }

            SerializationManager.SaveObjectToFile(FileManager.RepositoriesFileName, entities);
        }

        /// <summary>
        /// Saves the data source to the repository and the rename connection and group references to the offline file.
        /// </summary>
        public static void SaveRenameToOffline(BaseConnectionDataSource dataSource, Connection[] connections, string oldValue, string newValue)
        {
            if (dataSource == null)
            {
                return;
            }

            // ReplaceGroup changes each connection's group as the filter runs, so only the
            // connections it reports as affected are written.
            var refs = connections.Where(c => c.ReplaceGroup(oldValue, newValue)).ToList();

            // One reference is written directly, and two or more inside a single batch.
            // SyncWithOffline writes nothing unless the data source is offline.
            switch (refs.Count)
            {
                case 0:
                    return;
                case 1:
                    SyncWithOffline(refs[0], dataSource);
                    return;
            }

            dataSource.OfflineEngine.BeginBatch();

            try
            {
                refs.ForEach(c => SyncWithOffline(c, dataSource));
            }
            finally
            {
                dataSource.OfflineEngine.EndBatch();
            }
        }

        /// <summary>
        /// Sets the Offline Password Hash. Used to ignore migration.
        /// </summary>
        public static void SetOfflinePasswordHash(SecureString password)
        {
            var engine = CurrentOfflineEngine;

            if (engine == null)
            {
                return;
            }

            // The stored security info is read, given a hash of the supplied password and written
            // back through the same property. No engine or no stored info means nothing is
            // changed.
            var securityInfo = CurrentOfflineEngine.SecurityInfoObject;

            if (securityInfo == null)
            {
                return;
            }

            var hash = UnsafeEncryptionManager.CreateHash(password.FromSecureString());
            securityInfo.OfflineHash = hash;
            engine.SecurityInfoObject = securityInfo;
        }

        /// <summary>
        /// Sets the personal connection store content.
        /// </summary>
        public static void SetPrivateConnections(string content, string cacheId, BaseConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            if (dataSource == null)
            {
                return;
            }

            // The check uses the current data source, whichever data source was passed in.
            if (!AllowOffline(OfflineMode.ReadOffline))
            {
                return;
            }

            dataSource.OfflineEngine.PrivateConnections = content;

            // While offline, a new random cache ID makes it differ from the original, which
            // SyncOfflinePrivateVaultChanges reads as "the vault changed offline".
            if (IsOffline)
            {
                // To detect if when we go online, the private vault has changed
                dataSource.OfflineEngine.PrivateConnectionCacheID = Guid.NewGuid().ToString();
                return;
            }

            // Online, the current and original IDs are set to the server's ID, so no offline
            // change is detected.
            dataSource.OfflineEngine.PrivateConnectionCacheID = cacheId;
            dataSource.OfflineEngine.PrivateConnectionCacheIDOriginal = cacheId;
        }

        /// <summary>
        /// Sets the user overrides.
        /// </summary>
        public static void SetUserOverrides(string content)
        {
            // Ignored while LoadSecurity applies the offline security info.
            if (isLoadingSecurity)
            {
                return;
            }

            var engine = CurrentOfflineEngine;
            if (engine == null)
            {
                return;
            }

            // When we are going offline, we don't want to try to modify the user override setting until "goOffline" is call.
            if (!IsOffline && engine.HasOfflineUserSpecificSettingsChanges)
            {
                return;
            }

            if (!AllowOffline(OfflineMode.ReadOffline))
            {
                return;
            }

            engine.UserOverrides = content;

            // Empty content gives an empty hash. Online, the original is emptied too; offline, the
            // original is kept so the difference is noticed.
            if (string.IsNullOrEmpty(content))
            {
                engine.UserOverridesHash = string.Empty;

                if (!IsOffline)
                {
                    engine.UserOverridesHashOriginal = string.Empty;
                }
                return;
            }

            // Online, the hash and the original hash are equal. Offline, only the hash moves. For
            // example, online "a" gives hash H and original H; an offline edit "b" gives H2
            // against H, and SyncOfflineUserOverrideChanges sees the change.
            var hash = StringUtils.GetHashCode32(content).ToString();

            engine.UserOverridesHash = hash;

            if (!IsOffline)
            {
                engine.UserOverridesHashOriginal = hash;
            }
        }

        /// <summary>
        /// Synchronizes the offline changes with the online data source.
        /// </summary>
        public static bool SyncOfflineChanges(List<OfflineChange> changes, bool showGoOffline = false)
        {
            // A sync already in progress makes this call a no-op that reports success.
            if (IsSyncingChanges)
            {
                return true;
            }

            if (changes == null)
            {
                changes = new List<OfflineChange>();
            }

            // Changes are grouped per offline engine, and each group gets an OfflineRollback so
            // that it can be reverted separately.
            var changesByRollback = changes
                .GroupBy(c => c.OfflineEngine, c => c)
                .ToDictionary(g => new OfflineRollback(g.Key), g => g.ToList());

            // The main rollback is the first engine that is not a private vault. Without one, it
            // is built from the current offline engine so overrides and vault content can still be
            // synced.
            var mainRollback = changesByRollback.Keys.FirstOrDefault(k => !k.OfflineEngine.DataSource.PrivateVaultMode);
            var offlineEngine = mainRollback?.OfflineEngine ?? CurrentOfflineEngine;

            if (mainRollback == null)
            {
                mainRollback = new OfflineRollback(offlineEngine);
            }

            // Without edit rights offline, nothing is pushed. Only the views are refreshed, and a
            // user cancel during that refresh puts the data source back offline.
            if (!AllowOfflineEdit)
            {
                if (UIManager.FrmMain == null)
                {
                    return true;
                }

                try
                {
                    Kernel.UIService.FrmMain.RefreshDataSources();
                    ((IConnectionSource)Kernel.UIService.FrmMain).RefreshView(true);
                }
                catch (Exception ex)
                {
                    if (!ErrorManager.IsException<UserCancelConnectionException>(ex))
                    {
                        throw;
                    }

                    ConnectionManager.IsReady = true;
                    offlineEngine.DataSource.IsOffline = true;
                    UIManager.FrmMain.RefreshDataSources();
                    ((IConnectionSource)UIManager.FrmMain).RefreshView(false);
                }

                return true;
            }

            IsSyncingChanges = true;
            var refreshConnections = true;
            var canceledSync = true;

            try
            {
                foreach (var pair in changesByRollback)
                {
                    var engine = pair.Key.Engine;

                    if (engine == null)
                    {
                        continue;
                    }

                    // When called from the go-offline prompt, the connections are not refreshed
                    // first.
                    if (!showGoOffline)
                    {
                        ConnectionManager.RefreshConnections(engine);
                    }

                    // A refresh that pushed the application offline ends the sync here; the
                    // finally block still refreshes and clears the flag.
                    if (IsOffline)
                    {
                        return true;
                    }

                    var connections = engine.Connections;

                    if (ArrayUtils.IsNullOrEmpty(connections))
                    {
                        ConnectionManager.RefreshConnections(engine);
                        connections = engine.Connections;
                    }

                    // Each offline change is paired with the live connection that has the same ID
                    // in its engine, for the review dialog. It stays null if the connection no
                    // longer exists online.
                    if (!ArrayUtils.IsNullOrEmpty(changes))
                    {
                        changes.Where(c => c.Offline != null && c.Engine == engine)
                            .ForEach(c => c.Live = connections.FirstOrDefault(l => l.ID == c.Offline.ID));
                    }
                }

                if (changes.Count != 0)
                {
                    // Dialog cancelled: with showGoOffline the user is sent offline, and staying
                    // online throws a user cancel. Otherwise the data source is simply marked
                    // offline again. Then every group is reverted.
                    if (!ShowOfflineChanges(changes, showGoOffline))
                    {
                        if (showGoOffline)
                        {
                            GoOffline(offlineEngine.DataSource.Engine);

                            if (!IsOffline)
                            {
                                throw new UserCancelConnectionException();
                            }
                        }
                        else
                        {
                            offlineEngine.DataSource.IsOffline = true;
                        }

                        changesByRollback.ForEach(g => RevertChanges(g.Key, g.Value));
                        return false;
                    }

                    canceledSync = false;
                    var errorCount = 0;

                    // Rejects run before accepts within each group. Failures are counted rather
                    // than thrown, so one bad item does not stop the rest.
                    changesByRollback.ForEach(g =>
                    {
                        errorCount += ProcessRejects(g.Key, g.Value);
                        errorCount += ProcessAccepts(g.Key, g.Value);
                    });

                    if (errorCount > 0)
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.XOfflineEditsFailedToSyncViewTheApplicationLogForMoreInformation, errorCount));
                    }
                }

                // Overrides, vault content and cache identity are synced only when the data source
                // may still write offline.
                if (!AllowOffline(offlineEngine.DataSource, OfflineMode.ReadWriteOffline))
                {
                    return true;
                }

                SyncOfflineUserOverrideChanges(mainRollback);
                SyncOfflinePrivateVaultChanges(mainRollback);

                // The data source adopts each engine's version and cache ID, so the next load
                // treats the synced file as current. An empty ID or null version is skipped.
                changesByRollback.ForEach(g =>
                {
                    var rollbackEngine = g.Key.OfflineEngine;

                    if (rollbackEngine.Version != null)
                    {
                        rollbackEngine.DataSource.ConnectionCacheVersion = rollbackEngine.Version;
                    }

                    if (rollbackEngine.CacheID != Guid.Empty)
                    {
                        rollbackEngine.DataSource.ConnectionCacheID = rollbackEngine.CacheID.ToString();
                    }
                });

                return true;
            }
            catch (Exception ex)
            {
                if (!ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }

                // On a user cancel, the engine is cleared and the finally block skips the
                // connection refresh before the exception is rethrown.
                Clear();
                refreshConnections = false;
                throw;
            }
            finally
            {
                if (UIManager.FrmMain != null)
                {
                    UIManager.FrmMain.RefreshDataSources();

                    if (refreshConnections)
                    {
                        changesByRollback.ForEach(g => ConnectionManager.RefreshConnections(g.Key.Engine));
                        // canceledSync stays true unless the dialog was accepted, including when
                        // there were no changes, and in that case only the view is redrawn.
                        RefreshView(canceledSync);
                    }
                }

                IsSyncingChanges = false;
            }
        }

        /// <summary>
        /// Synchronizes the connection with the offline datasource file if not null. (New connection since Backgroundworker).
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="dataSource">The data source.</param>
        public static void SyncWithOffline(Connection connection, BaseConnectionDataSource dataSource)
        {
            if (connection == null)
            {
                return;
            }

            if (dataSource == null)
            {
                return;
            }

            // Only writes while offline; online changes reach the offline file through Merge
            // instead.
            if (!IsOffline)
            {
                return;
            }

            if (!AllowOffline(dataSource))
            {
                return;
            }

            // Custom offline storage takes the connection directly.
            if (dataSource.IsCustomOffline)
            {
                dataSource.SaveConnection(connection);
                return;
            }

            var copy = connection.Copy();

            dataSource.OfflineEngine.Initialize();

            // OfflineAction.NA is passed as null, and the engine's original data for the
            // connection is passed along for later rejects.
            var action = copy.OfflineAction != OfflineAction.NA ? (OfflineAction?)copy.OfflineAction : null;
            var original = dataSource.OfflineEngine.GetOriginalData(copy);

            dataSource.OfflineEngine.AddOrUpdate(copy, action, original);
        }

        /// <summary>
        /// Updates the current offline datasource settings.
        /// </summary>
        public static void UpdateCurrentOfflineDatasourceSettings(BaseConnectionDataSource dataSource)
        {
            var engine = dataSource?.OfflineEngine ?? CurrentOfflineEngine;

            // Private vault engines do not store data source settings.
            if (engine != null && engine.DataSource.PrivateVaultMode)
            {
                return;
            }

            engine?.UpdateDataSourceSettings();
        }

        /// <summary>
        /// With a report callback, only the exception message is passed on; otherwise the full
        /// exception is logged silently.
        /// </summary>
        internal static void LogOrReport(Exception ex, Action<string> report = null)
        {
            if (ex == null)
            {
                return;
            }

            if (report == null)
            {
                LogManager.LogSilentError(ex);
            }
            else
            {
                report.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Empty text is dropped. Otherwise the text goes to the callback or, without one, to the
        /// info log.
        /// </summary>
        internal static void LogOrReport(string value, Action<string> report = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (report == null)
            {
                LogManager.LogInfo(value);
            }
            else
            {
                report.Invoke(value);
            }
        }

        internal static string OfflineFileName(BaseOfflineEngine offlineEngine)
        {
            return offlineEngine.OfflineFileName;
        }

        /// <summary>
        /// Reads the settings stored offline, changes only the security provider and writes them
        /// back under the "DataSourceSetting" property.
        /// </summary>
        internal static void SetSecurityProvider(BaseConnectionDataSource dataSource, string securityProviderName)
        {
            var engine = GetOfflineEngine(dataSource.Engine);
            var dataSourceSettings = SerializationManager.LoadObjectFromString<DataSourceSettings>(engine.GetDataSourceSettings());
            dataSourceSettings.SecurityProviderName = securityProviderName;

            engine.SetProperty("DataSourceSetting", SerializationManager.SaveObjectToString(dataSourceSettings));
        }

        /// <summary>
        /// Only UnauthorizedAccessException is swallowed; other delete failures reach the caller.
        /// </summary>
        private static void DeleteOfflineFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (UnauthorizedAccessException ex)
            {
                LogManager.LogDebug(ex, false);
            }
        }

        /// <summary>
        /// Each step is followed by KickOutNotCurrent, because the current data source can change
        /// while this runs in the background, and writing a data source that is no longer current
        /// is abandoned.
        /// </summary>
        private static void DoSave(object item)
        {
            if (!(item is BaseConnectionDataSource ds))
            {
                return;
            }

            if (!AllowOffline(ds))
            {
                return;
            }

            using (DebugStopwatchManager.Create("OfflineManager.SaveMeta"))
            {
                if (KickOutNotCurrent(ds))
                {
                    return;
                }

                ds.OfflineEngine.Initialize();

                try
                {
                    // Everything after this runs in one batch, and EndBatch runs in finally even
                    // when a kick-out returns early.
                    ds.OfflineEngine.BeginBatch();

                    if (KickOutNotCurrent(ds))
                    {
                        return;
                    }

                    if (!ds.PrivateVaultMode)
                    {
                        using (DebugStopwatchManager.Create("SaveSecurityInfo"))
                        {
                            // The live security info is written offline. The user is filled in
                            // only if missing, and the hash comes from the engine's in-memory
                            // value or, failing that, from the copy already stored.
                            var info = SecurityManager.GetOfflineSecurityInfo();
                            var original = ds.OfflineEngine.SecurityInfoObject ?? new SecurityInfo();

                            // In rare cases, SecurityInfo from the OfflineEngine is null because the database is corrupt and the data cannot be cast
                            if (info.OfflineUser == null)
                            {
                                info.OfflineUser = ds.OfflineEngine.OfflineUserName ?? original.OfflineUser;
                            }

                            info.OfflineHash = ds.OfflineEngine.OfflineHash ?? original.OfflineHash;
                            ds.OfflineEngine.SecurityInfoObject = info;
                        }

                        if (KickOutNotCurrent(ds))
                        {
                            return;
                        }

                        using (DebugStopwatchManager.Create("Repository"))
                        {
                            ds.OfflineEngine.Repository = SerializationManager.SaveObjectToString(ds.Repository);
                        }
                    }

                    if (KickOutNotCurrent(ds))
                    {
                        return;
                    }

                    using (DebugStopwatchManager.Create("Expiration"))
                    {
                        // Expiry in days. For example, 30 gives now plus 30 days. Zero or less
                        // gives one year, except that 0 on a development computer gives one
                        // minute.
                        var days = EngineCurrencyManager.DataSourceEngine.DataSourceSettings.OfflineModeExpiration;
                        var date = days < 1 ? DateTime.Now.AddYears(1) : DateTime.Now.AddDays(days);
                        if (SystemManager.IsDevelopmentComputer && days == 0)
                        {
                            date = DateTime.Now.AddMinutes(1);
                        }

                        UpdateOffline(ds, ds.ConnectionCacheID, ds.ConnectionCacheVersion, date);
                    }

                    if (KickOutNotCurrent(ds))
                    {
                        return;
                    }

                    using (DebugStopwatchManager.Create("DataSourceSettings"))
                    {
                        UpdateCurrentOfflineDatasourceSettings(ds);
                    }

                    // Handlers run on this thread-pool thread, inside the open batch.
                    Saving?.Invoke(ds);
                }
                finally
                {
                    ds.OfflineEngine.EndBatch();
                }
            }
        }

        private static BaseOfflineEngine GetOfflineEngine(ConnectionEngine engine, OfflineEngineType engineType)
        {
            // OpenMCDFv2 is also the fallback for any other type, so a new engine is always
            // returned.
            switch (engineType)
            {
                case OfflineEngineType.OpenMCDF:
                    return new OpenMCDFOfflineEngine(engine);
                case OfflineEngineType.OpenMCDFv2:
                    return new OpenMCDFv2OfflineEngine(engine);
                case OfflineEngineType.Sqlite:
                    return new SqLiteOfflineEngine(engine);
                default:
                    return new OpenMCDFv2OfflineEngine(engine);
            }
        }

        private static Connection GetOriginalConnection(Connection connection, BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return null;
            }

            if (connection == null)
            {
                return null;
            }

            // The stored original is deserialized. ProcessRejects merges it back into the live
            // engine.
            return SerializationManager.LoadObjectFromString<Connection>(dataSource.OfflineEngine.GetOriginalData(connection));
        }

        /// <summary>
        /// Reached after three wrong offline passwords. The cache version and ID are reset, the
        /// offline engine is unloaded, the engine is cleared and the user is logged off.
        /// </summary>
        private static void GoDisconnected()
        {
            var engine = CurrentOfflineEngine;
            if (engine == null)
            {
                return;
            }

            if (engine.DataSource != null)
            {
                engine.DataSource.ConnectionCacheVersion = BaseConnectionDataSource.MinVersion;
                engine.DataSource.ConnectionCacheID = null;
            }

            engine.OfflineUnloaded();

            Clear();

            ConnectionManager.Logoff();
        }

        private static BaseOfflineEngine InternalGetOfflineEngine(ConnectionEngine engine, bool metaEngine = false)
        {
            if (engine == null)
            {
                return null;
            }

            lock (engineMappingsLock)
            {
                // Example key: data source "ds1" with repository "ABC" gives "ds1_abc"; as a meta
                // engine it gives "ds1__META" whatever the repository.
                var key = $"{engine.DataSourceID}_{(metaEngine ? "_META": engine.RepositoryID.ToLower())}";

                if (engineMappings.ContainsKey(key))
                {
                    var item = engineMappings[key];

                    // A cached engine follows the latest ConnectionEngine. A meta engine keeps its
                    // first engine unless it has none.
                    if (item.Engine != engine)
                    {
                        if (!metaEngine || item.Engine == null)
                        {
                            item.Engine = engine;
                        }
                    }

                    return item;
                }

                // New engines are built from the type currently configured. Changing the option
                // does not replace engines that are already cached.
                var newItem = GetOfflineEngine(engine, OfflineEngineType);
                newItem.IsMeta = metaEngine;

                engineMappings.Add(key, newItem);
                return newItem;
            }
        }

        private static bool InternalHasOfflineChanges(ConnectionEngine engine)
        {
            if (engine?.OfflineEngine == null)
            {
                return false;
            }

            // Reports no changes during a sync, so callers do not see half-synced edits as
            // pending.
            if (IsSyncingChanges)
            {
                return false;
            }

            if (!OfflineFileExists(engine.OfflineEngine))
            {
                return false;
            }

            return AllowOffline(engine) && engine.OfflineEngine.HasOfflineChanges;
        }

        private static void InternalLoadRepository(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            try
            {
                // Failure is logged at debug level, and the data source's Repository is left as it
                // was.
                var repository = SerializationManager.LoadObjectFromString<RepositoryEntity>(dataSource.OfflineEngine.Repository);
                dataSource.Repository = repository;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
            }
        }

        private static SecurityInfo InternalLoadSecurity(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return null;
            }

            try
            {
                // An unreadable security object, for example from a corrupt file, is logged and
                // treated as missing.
                return dataSource.OfflineEngine.SecurityInfoObject;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false);
                return null;
            }
        }

        /// <summary>
        /// The current datasource may have changed while looping, bail out!
        /// </summary>
        private static bool KickOutNotCurrent(BaseConnectionDataSource dataSource)
        {
            // The current data source and its private vault both count as current.
            if (dataSource == ConnectionManager.DataSource)
            {
                return false;
            }

            if (dataSource.PrivateVaultParentDataSource == ConnectionManager.DataSource)
            {
                return false;
            }

            LogManager.LogDebug(DebugStopwatchManager.IndentMessage("Offline.DoSave is kicking out, datasource not current"));
            return true;
        }

        /// <summary>
        /// Merge thread.
        /// </summary>
        private static void MergeThread(object arg)
        {
            var quit = false;

            while (!quit)
            {
                try
                {
                    // Runs at lowest priority so the background merges do not compete with the UI.
                    Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            
                    // Without quitOnEmpty, ProcessQueue returns only once the queue is stopped. An
                    // exception is logged and the loop restarts it with a new, empty batch.
                    ProcessQueue(arg as BlockingQueue<OfflineActionSync>);

                    quit = true;
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e, false);
                }
            }
        }

        private static int ProcessAccepts(OfflineRollback rollback, List<OfflineChange> changes)
        {
            if (ArrayUtils.IsNullOrEmpty(changes))
            {
                return 0;
            }

            var offlineEngine = rollback?.OfflineEngine;

            if (offlineEngine == null)
            {
                return 0;
            }

            var errorCount = 0;

            // Order: folders first, then items that are not group types, then Delete, Add, Edit,
            // then by group path. Containers are applied before the entries that depend on them.
            changes = changes.Where(s => s.Accept.HasValue && s.Accept.Value)
                .OrderByDescending(c => c.Offline.ConnectionType == ConnectionType.Folder)
                .ThenBy(c => ConnectionDefinitionManager.IsGroupType(c.Offline, true))
                .ThenBy(c => c.Offline.OfflineAction == OfflineAction.Delete ? 0 : c.Offline.OfflineAction == OfflineAction.Add ? 1 : 2)
                .ThenBy(c => c.Offline.Group).ToList();

            changes.ForEach(s =>
            {
                var item = s.Offline;

                try
                {
                    // Accepted changes are replayed online with the same action: delete, add or
                    // save. Other actions do nothing.
                    switch (item.OfflineAction)
                    {
                        case OfflineAction.Delete:
                            ConnectionManager.DeleteConnection(offlineEngine.DataSource, item);
                            break;
                        case OfflineAction.Add:
                            ConnectionManager.AddConnection(offlineEngine.DataSource, item, false, false, true);
                            break;
                        case OfflineAction.Edit:
                            ConnectionManager.SaveConnection(offlineEngine.DataSource, item);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    errorCount++;
                    LogManager.LogInfo(string.Format("Accept - Offline sync failed for Path\\Name \"{2}\" - ID \"{0}\" - Action \"{1}\"", item.ID, item.OfflineAction, item));
                    LogManager.LogSilentError(ex);
                }
            });

            return errorCount;
        }

        private static void ProcessOfflineFile(string file)
        {
            // Unreadable content is returned as null, and the file is left in place.
            var offlineData = UnsafeEncryptionManager.LoadObjectFromEncryptedFile<OfflineData>(file, false, null);

            if (offlineData == null)
            {
                return;
            }

            switch (offlineData.LogType)
            {
                case LogConnectionInfoType.ConnectionClosed:
                    LogManager.LogConnectionClosed(ToLogConnectionClosedInfo(offlineData), false);
                    break;
                case LogConnectionInfoType.ConnectionOpened:
                    LogManager.LogConnectionOpened(ToLogConnectionOpenedInfo(offlineData), false);
                    break;
                case LogConnectionInfoType.VPNDisconnected:
                    LogManager.LogVPNClosed(ToLogVPNClosedInfo(offlineData));
                    break;
                case LogConnectionInfoType.VPNConnected:
                    LogManager.LogVPNOpened(ToLogVPNOpenedInfo(offlineData));
                    break;
                case LogConnectionInfoType.MacroScriptToolExecution:
                    LogManager.LogMacroScriptToolExecution(ToLogMacroScriptToolExecutionInfo(offlineData));
                    break;
                case LogConnectionInfoType.CredentialsSentToPlugin:
                    LogManager.LogCredentialsSentToPlugin(offlineData.Connection, false);
                    break;
                case LogConnectionInfoType.ConnectionInformation:
                    LogManager.LogConnectionInformation(ToLogConnectionInformationInfo(offlineData), false);
                    break;
            }

            // A replayed file is deleted, including one whose LogType matched no case.
            DeleteOfflineFile(file);
        }

        /// <summary>
        /// Items are collected until the queue has been quiet for 10 ms, then flushed grouped by
        /// engine. For example, three quick merges for engine A and one for B give one write for A
        /// with three actions and one for B.
        /// </summary>
        private static void ProcessQueue(BlockingQueue<OfflineActionSync> q, bool quitOnEmpty = false)
        {
            if (q == null)
            {
                return;
            }

            var collection = new List<OfflineActionSync>();

            while (!q.IsStopped)
            {
                // Sync when we have item and there is nothing in the queue
                if (collection.Count > 0 && !q.HasItems)
                {
                    Thread.Sleep(10);

                    if (q.HasItems)
                    {
                        // Consume the new item
                        collection.Add(q.Dequeue());
                        continue;
                    }

                    // Empty or engineless actions are dropped before grouping, so
                    // SyncToOfflineFile always gets items with an engine.
                    var groups = collection.Where(i => i != null && !ArrayUtils.IsNullOrEmpty(i.Connections) && i.Engine != null).GroupBy(a => a.Engine).ToList();

                    if (OptionManager.Options.DisableOfflineMultiThread)
                    {
                        // With multithreading disabled, the writes go through ThreadManager.Invoke
                        // instead of running on this worker.
                        ThreadManager.Invoke(() => groups.ForEach(SyncToOfflineFile), true, false);
                    }
                    else
                    {
                        groups.ForEach(SyncToOfflineFile);
                    }

                    collection.Clear();
                }

                // Close uses this to stop once the queue is empty; the batch gathered so far was
                // already flushed above.
                if (quitOnEmpty && !q.HasItems)
                {
                    return;
                }

                collection.Add(q.Dequeue());
            }
        }

        private static int ProcessRejects(OfflineRollback rollback, List<OfflineChange> changes)
        {
            if (ArrayUtils.IsNullOrEmpty(changes))
            {
                return 0;
            }

            var offlineEngine = rollback?.OfflineEngine;

            if (offlineEngine == null)
            {
                return 0;
            }

            var errorCount = 0;

            // Unanswered changes count as rejected and use the same order as ProcessAccepts.
            changes.Where(s => !s.Accept.HasValue || !s.Accept.Value)
                .OrderByDescending(c => c.Offline.ConnectionType == ConnectionType.Folder)
                .ThenBy(c => ConnectionDefinitionManager.IsGroupType(c.Offline, true))
                .ThenBy(c => c.Offline.OfflineAction == OfflineAction.Delete ? 0 : c.Offline.OfflineAction == OfflineAction.Add ? 1 : 2)
                .ThenBy(c => c.Offline.Group).ToList().ForEach(s =>
            {
                var item = s.Offline;

                try
                {
                    switch (item.OfflineAction)
                    {
                        case OfflineAction.Delete:
                            // A rejected delete or edit is undone by merging the stored original
                            // back into the live engine.
                            ConnectionManager.DoMergeConnections(rollback.Engine, new[] { GetOriginalConnection(item, offlineEngine.DataSource) }, true);
                            break;

                        case OfflineAction.Add:
                            // A rejected add is removed from the live engine and from the offline
                            // file.
                            ConnectionManager.RemoveConnectionByID(item.ID, rollback.OfflineEngine.DataSource.Engine);
                            offlineEngine.Remove(item);
                            break;

                        case OfflineAction.Edit:
                            ConnectionManager.DoMergeConnections(rollback.Engine, new[] { GetOriginalConnection(item, offlineEngine.DataSource) }, true);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    errorCount++;
                    LogManager.LogInfo(string.Format("Rejects - Offline sync failed for Path\\Name \"{2}\" - ID \"{0}\" - Action \"{1}\"", item.ID, item.OfflineAction, item));
                    LogManager.LogSilentError(ex);
                }
            });

            return errorCount;
        }

        private static void RefreshView(bool canceledSync)
        {
            // After a cancelled or empty sync, only the view is redrawn; otherwise the connections
            // are reloaded.
            if (canceledSync)
            {
                ((IConnectionSource)Kernel.UIService.FrmMain).RefreshView(true);
                return;
            }

            Kernel.ActionService.RefreshConnections(false, false, true, false, null, RefreshConnectionsMode.Normal);
        }

        /// <summary>
        /// Gets the Root setting for SynchronizeDocumentToOfflineMode.
        /// </summary>
        private static SynchronizeDocumentToOfflineMode RootSynchronizeDocumentToOfflineMode(ConnectionEngine engine)
        {
            if (engine == null)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            if (!engine.HasRootConnection)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            // Default at the root means documents are not synced.
            if (engine.RootConnection.Security.SynchronizeDocumentToOfflineMode == SynchronizeDocumentToOfflineMode.Default)
            {
                return SynchronizeDocumentToOfflineMode.Never;
            }

            return engine.RootConnection.Security.SynchronizeDocumentToOfflineMode;
        }

        /// <summary>
        /// Writes the specified object to the offline disk file.
        /// </summary>
        private static void SaveOfflineData(OfflineData offlineData)
        {
            if (offlineData == null)
            {
                return;
            }

            // The name is a sortable timestamp with ':' replaced by '-', as Windows file names
            // forbid ':', plus a four-digit counter. For example, counter 7 gives "..._0007.off".
            var fileName = $@"{DateTime.Now.ToString("s").Replace(":","-")}_{offlineOperationCounter:0000}{".off"}";
            fileName = Path.Combine(FileManager.OfflineDataDirectory, fileName);
            offlineOperationCounter++;

            if (!Directory.Exists(FileManager.OfflineDataDirectory))
            {
                Directory.CreateDirectory(FileManager.OfflineDataDirectory);
            }

            // The bare file name is passed as the third argument of the encrypted write.
            UnsafeEncryptionManager.SaveObjectToEncryptedFile(fileName, offlineData, Path.GetFileName(fileName));
        }

        private static void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            Kernel.UIService.ShowDiagnoseMCDFOfflineCache(dataSource);
        }

        private static void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache)
        {
            Kernel.UIService.ShowDiagnoseSQLiteOfflineCache(dataSource, cache);
        }

        private static bool ShowOfflineChanges(List<OfflineChange> changes, bool showGoOffline)
        {
            return Kernel.UIService.ShowSyncOfflineChanges(changes, showGoOffline);
        }

        private static bool ShowOfflinePassword(out SecureString password)
        {
            var result = Kernel.UIService.ShowOfflinePassword(string.Empty, false);

            // Cancel gives a null password and false; GoOffline then leaves without disconnecting.
            if (result.Canceled)
            {
                password = null;
                return false;
            }

            password = result.Password.ToSecureString();
            return true;
        }

        /// <summary>
        /// Syncs the dates.
        /// </summary>
        /// <param name="offlineData">The offline data.</param>
        /// <param name="result">The result.</param>
        private static void SyncDates(OfflineData offlineData, LogConnectionInfo result)
        {
            // DateTime.MinValue marks an unset date, so only dates that were set overwrite the log
            // entry's values.
            if (offlineData.EndDateTime != DateTime.MinValue)
            {
                result.EndDateTime = offlineData.EndDateTime;
            }

            if (offlineData.EndDateTimeUtc != DateTime.MinValue)
            {
                result.EndDateTimeUtc = offlineData.EndDateTimeUtc;
            }

            if (offlineData.StartDateTime != DateTime.MinValue)
            {
                result.StartDateTime = offlineData.StartDateTime;
            }

            if (offlineData.StartDateTimeUtc != DateTime.MinValue)
            {
                result.StartDateTimeUtc = offlineData.StartDateTimeUtc;
            }
        }

        /// <summary>
        /// Syncs the dates.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="result">The result.</param>
        private static void SyncDates(LogConnectionInfo info, OfflineData result)
        {
            if (info.StartDateTime != DateTime.MinValue)
            {
                result.StartDateTime = info.StartDateTime;
            }

            if (info.StartDateTimeUtc != DateTime.MinValue)
            {
                result.StartDateTimeUtc = info.StartDateTimeUtc;
            }

            // The nullable end dates are copied only when present.
            if (info.EndDateTime != null)
            {
                result.EndDateTime = info.EndDateTime.Value;
            }

            if (info.EndDateTimeUtc != null)
            {
                result.EndDateTimeUtc = info.EndDateTimeUtc.Value;
            }
        }

        /// <summary>
        /// Updates the changes in the documents to the offline file in case of offline only found updates.
        /// </summary>
        private static void SyncDocuments(ConnectionEngine engine)
        {
            // Runs only for an online, ready data source that may write offline.
            if (engine?.DataSource == null)
            {
                return;
            }

            if (!engine.DataSource.IsReady)
            {
                return;
            }

            // If we're offline, this mean the current changes in offline file were not found in the database
            if (engine.DataSource.IsOffline)
            {
                // Nothing to do
                return;
            }

            if (!AllowOffline(engine.DataSource, OfflineMode.ReadWriteOffline))
            {
                return;
            }

            var stats = engine.OfflineEngine.Stats;
            // Only documents stored in the database are considered, and the document stats are
            // rebuilt from zero on each pass.
            var documents = engine.Documents.Where(d => d.Document.DocumentDataMode == DocumentDataMode.StoredInDatabase).ToArray();
            stats.ResetDocuments();
            stats.DocumentCount = documents.Length;
            string forced = null;

            var saves = new List<Connection>();

            documents.ForEach(d =>
            {
                var mode = GetSynchronizeDocumentToOfflineMode(engine, d);

                switch (mode)
                {
                    case SynchronizeDocumentToOfflineMode.Never:
                        {
                            // Never: embedded offline data is dropped unless the document has a
                            // pending offline action. Documents without data are skipped, not
                            // saved.
                            if (d.OfflineAction != OfflineAction.NA)
                            {
                                return;
                            }

                            if (!d.HasOfflineEmbeddedDataInfo)
                            {
                                return;
                            }

                            BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Cleared - {d.Name}"), ProfilerLevel.Size);
                            d.OfflineEmbeddedDataInfo = null;
                            break;
                        }

                    case SynchronizeDocumentToOfflineMode.ForceOnMaxSize:
                    case SynchronizeDocumentToOfflineMode.Forced:
                        {
                            // The limit is in MB and is converted to bytes. For example, 10 gives
                            // 10,485,760, so an 11 MB document is oversize.
                            var forceByMaxSize = d.Document.Size > engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize * 1024 * 1024;
                            // Oversize under ForceOnMaxSize: existing embedded data is dropped,
                            // and if there is none the document is skipped.
                            if (mode != SynchronizeDocumentToOfflineMode.Forced && forceByMaxSize)
                            {
                                if (d.HasOfflineEmbeddedDataInfo)
                                {
                                    BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Cleared - {d.Name} ({FormatManager.FormatFileSize(d.Document.Size).Trim()})"), ProfilerLevel.Size);
                                    d.OfflineEmbeddedDataInfo = null;
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                // A document that already holds bytes is only counted in the stats
                                // and returns without being saved again.
                                if (d.HasOfflineEmbeddedDataInfo)
                                {
                                    if (!ArrayUtils.IsNullOrEmpty(d.OfflineEmbeddedDataInfo.Data))
                                    {
                                        stats.DocumentOfflineTotalBytes += d.OfflineEmbeddedDataInfo.Data.Length;
                                        stats.DocumentOfflineCount++;

                                        if (forceByMaxSize)
                                        {
                                            forced = $" [{UIResources.lblForced}]";
                                            stats.DocumentOfflineForceCount++;
                                        }
                                    }

                                    return;
                                }

                                if (d.OfflineEmbeddedDataInfo.IsEmptyBytes == false)
                                {
                                    // Bytes are fetched from the embedded attachment. A null
                                    // result sets IsEmptyBytes so the fetch is not tried again.
                                    var bytes = AttachmentManager.ExportToBytesEmbeddedAttachment(engine, d.ID.ToString(), PrivateAttachmentType.OfflineInformation, true);

                                    if (bytes == null)
                                    {
                                        BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Missing bytes{forced} - {d.Name}"), ProfilerLevel.Size);
                                        d.OfflineEmbeddedDataInfo.IsEmptyBytes = true;
                                    }
                                    else
                                    {
                                        stats.DocumentOfflineTotalBytes += bytes.Length;
                                        stats.DocumentOfflineCount++;

                                        if (forceByMaxSize)
                                        {
                                            stats.DocumentOfflineForceCount++;
                                        }

                                        BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Synchronized{forced} - {d.Name} ({FormatManager.FormatFileSize(d.Document.Size).Trim()})"), ProfilerLevel.Size);
                                        d.OfflineEmbeddedDataInfo.Data = bytes;
                                    }
                                }
                            }

                            break;
                        }
                }

                // Documents still here are copied with SerializeAll, so their embedded data goes
                // into the offline file.
                var copy = d.Copy();
                copy.SerializationMode = SerializationMode.SerializeAll;

                saves.Add(copy);
            });

            engine.OfflineEngine.Stats = stats;

            if (ArrayUtils.IsNullOrEmpty(saves))
            {
                return;
            }

            if (ProfileManager.IsProfilerLevel(ProfilerLevel.Size))
            {
                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Root setting : {RootSynchronizeDocumentToOfflineMode(engine)}"), ProfilerLevel.Size);
                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Max size : {engine.DataSourceSettings.OfflineModeDocumentSyncMaximumFileSize} {UIResources.lblMB}"), ProfilerLevel.Size);
                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Total count : {stats.DocumentCount}"), ProfilerLevel.Size);
                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Size : {FormatManager.FormatFileSize(stats.DocumentOfflineTotalBytes).Trim()}"), ProfilerLevel.Size);
                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Document - Synchronized Count : {stats.DocumentOfflineCount} ({stats.DocumentOfflineForceCount})"), ProfilerLevel.Size);
            }

            // Saves go through Merge, so they are written in a later batch, which runs
            // SyncDocuments again; documents that already hold data return early there.
            Merge(engine, saves.ToArray());
        }

        /// <summary>
        /// Synchronizes the changes from the PV to online mode.
        /// </summary>
        private static void SyncOfflinePrivateVaultChanges(OfflineRollback rollback)
        {
            if (rollback == null)
            {
                return;
            }

            // if the original and private vault cache id are the same, it mean that the user didn't change the PV data
            if (CompareCacheID(rollback.PrivateVaultCacheIDOriginal, rollback.PrivateVaultCacheID))
            {
                return;
            }

            var currentPVcacheID = PrivateConnectionManager.GetPrivateConnectionCacheID();

            var writeChanges = true;

            // if the current and original PV cache ID's are different, it means that the user has changed the PV online and offline data since it was loaded
            if (!CompareCacheID(currentPVcacheID, rollback.PrivateVaultCacheIDOriginal))
            {
                writeChanges =
                    UIManager.ShowYesNoQuestionMessage(MsgResources.YouHavePrivateVaultChangesInBothOfflineAndOnlineWouldYouLikeToOverrideYourOnlineChangesWithTheOfflineChanges) ==
                    DialogResult.Yes;
            }

            if (writeChanges)
            {
                PrivateConnectionManager.SaveConnectionContent(rollback.PrivateConnections);
            }
        }

        /// <summary>
        /// Synchronizes the changes from the user overrides to online mode.
        /// </summary>
        private static void SyncOfflineUserOverrideChanges(OfflineRollback rollback)
        {
            // if the original and user overrides cache ids are different, it mean that the user changed the user overrides data
            if (!CompareCacheID(rollback.UserOverridesHashOriginal, rollback.UserOverridesHash))
            {
                var user = rollback.Engine.DataSource.Security.GetUser();
                var overrides = rollback.Engine.DataSource.Security.GetUser(user.UserSecurity.ID)?.UserAccount.ConnectionOverrides;
                // The online overrides are hashed the same way as in SetUserOverrides, and empty
                // overrides give null.
                var currentUserOverridesHash = string.IsNullOrEmpty(overrides) ? null : StringUtils.GetHashCode32(overrides).ToString();

                var writeChanges = true;

                // if the current and original user overrides hashes are different, it means that the user has changed the user overrides online and offline data since it was loaded
                if (!CompareCacheID(currentUserOverridesHash, rollback.UserOverridesHashOriginal))
                {
                    writeChanges =
                        UIManager.ShowYesNoQuestionMessage(MsgResources.YouHaveUserOverridesChangesInBothOfflineAndOnlineWouldYouLikeToOverrideYourOnlineChangesWithTheOfflineChanges) ==
                        DialogResult.Yes;
                }

                // The saver receives the side that won. On "no", the engine takes the online
                // overrides and their hash as both current and original, so no change remains
                // pending.
                ConnectionOverrideManager.ConnectionUserOverridesSaverString = writeChanges ? rollback.UserOverrides : overrides;

                if (writeChanges)
                {
                    // Setting the original equal to the current hash marks the offline edit as
                    // synced before it is saved online.
                    rollback.OfflineEngine.SetUserOverrides(rollback.UserOverrides, rollback.UserOverridesHash, rollback.UserOverridesHash);
                    rollback.Engine.DataSource.SaveConnectionOverrides(ConnectionOverrideManager.ConnectionUserOverridesSaverString);
                }
                else
                {
                    rollback.OfflineEngine.SetUserOverrides(overrides, currentUserOverridesHash, currentUserOverridesHash);
                }
            }
        }

        private static void SyncToOfflineFile(IEnumerable<OfflineActionSync> actions)
        {
            if (actions == null)
            {
                return;
            }

            using (var stopwatch = DebugStopwatchManager.Create("Sync to Offline"))
            {
                actions = actions.ToArray();
                // All actions in a group share one engine, as ProcessQueue grouped them by Engine.
                var engine = actions.First().Engine;

                if (engine.DataSource == null)
                {
                    return;
                }

                var offlineEngine = engine.DataSource.OfflineEngine;
                offlineEngine.Initialize();

                var items = actions.SelectMany(t => t.Connections).ToList();

                // Non-folder connections marked with IntelligentCacheAction.Add are removed from
                // the file, and every other item is added.
                var toRemove = items.Where(c => c.IntelligentCacheAction == IntelligentCacheAction.Add && c.ConnectionType != ConnectionType.Folder).ToList();
                var toAdd = items.Except(toRemove).ToList();

                offlineEngine.BeginBatch();

                try
                {
                    toRemove.ForEach(c =>
                    {
                        offlineEngine.Remove(c);
                    });

                    offlineEngine.Add(toAdd);
                }
                finally
                {
                    // EndBatch and SaveConnections run even if a remove or add throws.
                    offlineEngine.EndBatch();
                    offlineEngine.SaveConnections();
                }

                BusinessManager.ProfilerService.LogDebug(DebugStopwatchManager.IndentMessage($"Add: {toAdd.Count} Remove: {toRemove.Count}"), ProfilerLevel.OfflineMultiThreading);
                stopwatch.Count = toAdd.Count;

                //Free memory
                items.ForEach(c => c.Dispose());

                SyncDocuments(engine);
            }
        }

        private static LogConnectionClosedInfo ToLogConnectionClosedInfo(OfflineData offlineData)
        {
            var result = new LogConnectionClosedInfo(offlineData.ResultID, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Connection, offlineData.ClosePrompt, false, offlineData.ActiveTime);

            SyncDates(offlineData, result);

            // ActiveTime is passed to the constructor and set again when present.
            if (offlineData.ActiveTime != null)
            {
                result.ActiveTime = offlineData.ActiveTime.Value;
            }

            result.HandleException = false;

            return result;
        }

        private static LogConnectionInformationInfo ToLogConnectionInformationInfo(OfflineData offlineData)
        {
            var result = new LogConnectionInformationInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message);

            SyncDates(offlineData, result);

            return result;
        }

        private static LogConnectionOpenedInfo ToLogConnectionOpenedInfo(OfflineData offlineData)
        {
            // A missing connection gives an empty host user name rather than an exception.
            var result = new LogConnectionOpenedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message,
                offlineData.Connection == null ? string.Empty : offlineData.Connection.HostUserName, offlineData.ResultIDAsGuid);

            // The prompt is set only when one was stored.
            if (!string.IsNullOrEmpty(offlineData.Prompt))
            {
                result.Prompt = offlineData.Prompt;
            }

            SyncDates(offlineData, result);

            result.HandleException = false;

            return result;
        }

        private static LogMacroScriptToolExecutionInfo ToLogMacroScriptToolExecutionInfo(OfflineData offlineData)
        {
            var result = new LogMacroScriptToolExecutionInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID, offlineData.Message, offlineData.Comment);

            SyncDates(offlineData, result);

            result.HandleException = false;

            return result;
        }

        private static LogVPNClosedInfo ToLogVPNClosedInfo(OfflineData offlineData)
        {
            var result = new LogVPNClosedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID);

            SyncDates(offlineData, result);

            result.HandleException = false;

            return result;
        }

        private static LogVPNOpenedInfo ToLogVPNOpenedInfo(OfflineData offlineData)
        {
            var result = new LogVPNOpenedInfo(offlineData.Connection, offlineData.DataSourceID, offlineData.RepositoryID);

            SyncDates(offlineData, result);

            result.HandleException = false;

            return result;
        }

        private static OfflineData ToOfflineData(LogCredentialsSentToPluginInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.CredentialsSentToPlugin);
        }

        private static OfflineData ToOfflineData(LogVPNOpenedInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.VPNConnected);
        }

        private static OfflineData ToOfflineData(LogMacroScriptToolExecutionInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.MacroScriptToolExecution);
        }

        private static OfflineData ToOfflineData(LogConnectionInformationInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.ConnectionInformation);
        }

        private static OfflineData ToOfflineData(LogVPNClosedInfo info)
        {
            return ToOfflineDataItem(info, LogConnectionInfoType.VPNDisconnected);
        }

        private static OfflineData ToOfflineData(LogConnectionOpenedInfo info)
        {
            var data = ToOfflineDataItem(info, LogConnectionInfoType.ConnectionOpened);

            if (data == null)
            {
                return null;
            }

            data.IsEmbedded = info.IsEmbedded;
            data.OpenConnectionMode = info.OpenConnectionMode;
            data.Prompt = info.Prompt;

            // A missing result ID is stored as null, otherwise as the Guid's string.
            data.ResultID = !info.ResultID.HasValue ? null : info.ResultID.GetValueOrDefault().ToString();
            data.SupportClose = info.SupportClose;

            return data;
        }

        private static OfflineData ToOfflineData(LogConnectionClosedInfo info)
        {
            var data = ToOfflineDataItem(info, LogConnectionInfoType.ConnectionClosed);

            if (data == null)
            {
                return null;
            }

            // Closed-connection data carries its own result ID, active time and close details.
            data.ActiveTime = info.ActiveTime;
            data.CloseMode = info.CloseMode;
            data.ClosePrompt = info.ClosePrompt;
            data.ResultID = info.ResultID;

            data.StartDateTime = info.StartDateTime;
            data.StartDateTimeUtc = info.StartDateTimeUtc;
            data.EndDateTime = info.EndDateTime;
            data.EndDateTimeUtc = info.EndDateTimeUtc;

            return data;
        }

        private static OfflineData ToOfflineDataItem(LogConnectionInfo info, LogConnectionInfoType logConnectionInfoType)
        {
            if (info == null)
            {
                return null;
            }

            // Only the connection ID is stored from the connection. Dates go through SyncDates,
            // which skips unset values.
            var result = new OfflineData(logConnectionInfoType);

            if (info.Connection != null)
            {
                result.ConnectionID = info.Connection.ID.ToString();
            }

            SyncDates(info, result);

            result.Message = info.Message;
            result.Comment = info.Comment;
            result.DataSourceID = info.DataSourceID;
            result.RepositoryID = info.RepositoryID;

            return result;
        }

        private static void UpdateControlState()
        {
        }

        /// <summary>
        /// Updates the information needed by the offline engine.
        /// </summary>
        private static void UpdateOffline(BaseConnectionDataSource dataSource, string connectionCacheID, byte[] connectionCacheVersion, DateTime expiration)
        {
            if (dataSource == null)
            {
                return;
            }

            var engine = dataSource.OfflineEngine;
            engine.Initialize();
            engine.Version = connectionCacheVersion;

            // An empty cache ID is stored as Guid.Empty, which SyncOfflineChanges skips. A
            // non-empty ID must be a valid Guid string, or the Guid constructor throws.
            if (string.IsNullOrEmpty(connectionCacheID))
            {
                engine.CacheID = Guid.Empty;
            }
            else
            {
                engine.CacheID = new Guid(connectionCacheID);
            }

            engine.UpdateOffline(expiration);
        }

        /// <summary>
        /// Items needed for the thread.
        /// </summary>
        private class OfflineActionSync
        {
            /// <summary>
            /// One Merge call's connection copies and their target engine; ProcessQueue groups
            /// these by Engine.
            /// </summary>
            public Connection[] Connections { get; set; }
            public ConnectionEngine Engine { get; set; }
        }

        /// <summary>
        /// Raised by DoSave for each data source it writes offline.
        /// </summary>
        public delegate void OfflineSaveEventHandler(BaseConnectionDataSource dataSource);
    }
}
