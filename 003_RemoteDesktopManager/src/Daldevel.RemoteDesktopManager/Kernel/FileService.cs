using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Where the program keeps its files: the configuration under the user's configuration folder,
    /// the data and the offline caches under the user's data folder.
    /// </summary>
    public static class FileService
    {
        #region Constants
        private const string ApplicationFolderName = "RemoteDesktopManager";
        private const string OfflineExtension = ".off";
        #endregion

        #region Properties
        public static string ApplicationDirectory => EnsureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationFolderName));

        public static string ApplicationHomeDirectory => ApplicationDirectory;

        public static string LocalApplicationDirectory => EnsureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationFolderName));

        public static string CurrentDataSourceDirectory => GetDataSourceDirectory(DataSourceService.DataSource);

        public static string CurrentOptionFileName => Path.Combine(ApplicationDirectory, "RemoteDesktopManager.cfg");

        public static string DataSourceDefaultDirectory => EnsureDirectory(Path.Combine(LocalApplicationDirectory, "DataSources"));

        public static string DefaultConfigurationFileName => Path.Combine(ApplicationDirectory, "RemoteDesktopManager.default.cfg");

        public static string ExecutablePath => typeof(FileService).Assembly.Location;

        public static string OfflineDataDirectory => EnsureDirectory(Path.Combine(LocalApplicationDirectory, "Offline"));

        public static string RepositoriesFileName => Path.Combine(ApplicationDirectory, "Repositories.xml");

        public static string TempDirectory => EnsureDirectory(Path.Combine(Path.GetTempPath(), ApplicationFolderName));
        #endregion

        #region Methods
        public static string GetDataSourceDirectory(BaseConnectionDataSource dataSource)
        {
            return dataSource == null ? DataSourceDefaultDirectory : EnsureDirectory(Path.Combine(DataSourceDefaultDirectory, dataSource.ID.ToString()));
        }

        public static string GetFileMD5Hash(string filename)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filename))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public static decimal GetFileSizeInMB(decimal bytes)
        {
            return Math.Round(bytes / (1024m * 1024m), 2);
        }

        public static string GetFullPath(string fileName)
        {
            return Path.IsPathRooted(fileName) ? fileName : Path.Combine(ApplicationDirectory, fileName);
        }

        public static string GetImageNameFromDefaultDirectory(string filename)
        {
            return Path.Combine(ApplicationDirectory, "Images", Path.GetFileName(filename));
        }

        public static string GetMIMEType(string fileName)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".txt": return "text/plain";
                case ".htm":
                case ".html": return "text/html";
                case ".xml": return "text/xml";
                case ".pdf": return "application/pdf";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }

        public static string[] GetOfflineDataFileNames()
        {
            return Directory.GetFiles(OfflineDataDirectory, "*" + OfflineExtension);
        }

        public static string ReplaceInvalidChars(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string((name ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        private static string EnsureDirectory(string directory)
        {
            Directory.CreateDirectory(directory);
            return directory;
        }
        #endregion

        /// <summary>
        /// Opens the folder in the desktop's file manager.
        /// </summary>
        public static void BrowseFolder(string folder)
        {
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                System.Diagnostics.Process.Start("xdg-open", "\"" + folder + "\"");
            }
        }

        /// <summary>
        /// A file name made from a folder path: its last folder, without the characters a file name can't hold.
        /// </summary>
        public static string GetFileName(string group)
        {
            var parts = (group ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return ReplaceInvalidChars(parts.Length > 0 ? parts[parts.Length - 1] : group ?? string.Empty);
        }
    }
}
