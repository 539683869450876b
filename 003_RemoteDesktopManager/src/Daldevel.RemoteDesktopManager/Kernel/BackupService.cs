using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Online.SDK;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Backups of the entries of a data source, kept as files in a folder named after the backup destination.
    /// </summary>
    public static class BackupService
    {
        #region Constants
        private const string Extension = ".rdmbackup";
        #endregion

        #region Properties
        public static string BackupDirectory => Path.Combine(FileService.LocalApplicationDirectory, "Backups");

        /// <summary>
        /// The name of the backup destination; no backup is made before one is given.
        /// </summary>
        public static string DestinationName { get; set; }

        /// <summary>
        /// Whether the backup service may be used: the program's subscription has not ended.
        /// </summary>
        public static bool IsExpired => RegistrationService.SubscriptionExpired;

        /// <summary>
        /// Whether the current data source can be backed up.
        /// </summary>
        public static bool IsSupported => DataSourceService.DataSource?.BackupConnectionType != null;

        public static bool IsConfigured => !string.IsNullOrEmpty(DestinationName);

        public static bool IsConnected => IsConfigured && Directory.Exists(DestinationDirectory);

        private static string DestinationDirectory => Path.Combine(BackupDirectory, FileService.ReplaceInvalidChars(DestinationName ?? string.Empty));
        #endregion

        #region Methods
        public static RDMOBackupHistory BackupForce(BaseConnectionDataSource dataSource, Connection[] connections, int entryCount)
        {
            if (!EnsureReady() || !IsConfigured)
            {
                return null;
            }

            Directory.CreateDirectory(DestinationDirectory);
            var date = DateTime.Now;
            var fileName = Path.Combine(DestinationDirectory, date.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + Extension);
            SerializationManager.SaveObjectToFile(fileName, new BackupContent { DataSourceName = dataSource?.Name, EntryCount = entryCount, Connections = connections ?? new Connection[0] });

            return ReadHistory(fileName);
        }

        /// <summary>
        /// Whether the backup folder can be written.
        /// </summary>
        public static bool EnsureReady()
        {
            try
            {
                Directory.CreateDirectory(BackupDirectory);
                return true;
            }
            catch (Exception e)
            {
                LogService.LogError(e);
                return false;
            }
        }

        public static RDMOBackupHistory[] GetBackupHistory(string destinationName)
        {
            var directory = Path.Combine(BackupDirectory, FileService.ReplaceInvalidChars(destinationName ?? string.Empty));
            if (string.IsNullOrEmpty(destinationName) || !Directory.Exists(directory))
            {
                return new RDMOBackupHistory[0];
            }

            return Directory.GetFiles(directory, "*" + Extension).Select(ReadHistory).Where(h => h != null).OrderByDescending(h => h.CreationDate).ToArray();
        }

        public static Connection[] LoadBackup(RDMOBackupHistory history)
        {
            var content = history == null ? null : SerializationManager.LoadObjectFromFile(history.FileName, typeof(BackupContent)) as BackupContent;
            return content?.Connections ?? new Connection[0];
        }

        private static RDMOBackupHistory ReadHistory(string fileName)
        {
            var content = SerializationManager.LoadObjectFromFile(fileName, typeof(BackupContent)) as BackupContent;
            if (content == null)
            {
                return null;
            }

            return new RDMOBackupHistory
            {
                CreationDate = File.GetLastWriteTime(fileName),
                DataSourceName = content.DataSourceName,
                EntryCount = content.EntryCount,
                FileName = fileName,
                Name = Path.GetFileNameWithoutExtension(fileName),
            };
        }
        #endregion

        #region Nested types
        /// <summary>
        /// What a backup file holds.
        /// </summary>
        [Serializable]
        public class BackupContent
        {
            public Connection[] Connections { get; set; }

            public string DataSourceName { get; set; }

            public int EntryCount { get; set; }
        }
        #endregion
    }
}
