/*
 * Gives the application one place to get its directories, standard file names and file helpers,
 * mostly read from FileService. LogFileName is the one member read from LogService instead. Each
 * property reads the service on every access, so paths that depend on the current data source,
 * such as CurrentDataSourceDirectory, follow it when it changes. The methods forward their
 * arguments unchanged and return the service's result.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class FileManager
    {
        internal static string ApplicationDirectory => FileService.ApplicationDirectory;
        internal static string ApplicationHomeDirectory => FileService.ApplicationHomeDirectory;
        /// <summary>
        /// Depends on whichever data source is current at the moment of the read; for any other
        /// data source use GetDataSourceDirectory.
        /// </summary>
        internal static string CurrentDataSourceDirectory => FileService.CurrentDataSourceDirectory;
        internal static string CurrentOptionFileName => FileService.CurrentOptionFileName;
        internal static string DataSourceDefaultDirectory => FileService.DataSourceDefaultDirectory;
        internal static string ExecutablePath => FileService.ExecutablePath;
        /// <summary>
        /// This member is read from LogService and not FileService, so the log location is set up
        /// separately from the other paths here.
        /// </summary>
        internal static string LogFileName => LogService.LogFileName;
        internal static string DefaultConfigurationFileName => FileService.DefaultConfigurationFileName;
        internal static string LocalApplicationDirectory => FileService.LocalApplicationDirectory;
        internal static string OfflineDataDirectory => FileService.OfflineDataDirectory;
        internal static string RepositoriesFileName => FileService.RepositoriesFileName;
        internal static string TempDirectory => FileService.TempDirectory;

        /// <summary>
        /// Returns the directory for any data source passed in, not only the current one.
        /// </summary>
        internal static string GetDataSourceDirectory(BaseConnectionDataSource dataSource)
        {
            return FileService.GetDataSourceDirectory(dataSource);
        }

        internal static string GetFileMD5Hash(string filename)
        {
            return FileService.GetFileMD5Hash(filename);
        }

        /// <summary>
        /// The input is a byte count given as a decimal, and the size comes back as a decimal too,
        /// so no integer rounding happens here.
        /// </summary>
        internal static decimal GetFileSizeInMB(decimal bytes)
        {
            return FileService.GetFileSizeInMB(bytes);
        }

        internal static string GetFullPath(string fileName)
        {
            return FileService.GetFullPath(fileName);
        }

        internal static string GetImageNameFromDefaultDirectory(string filename)
        {
            return FileService.GetImageNameFromDefaultDirectory(filename);
        }

        internal static string GetMIMEType(string fileName)
        {
            return FileService.GetMIMEType(fileName);
        }

        internal static string[] GetOfflineDataFileNames()
        {
            return FileService.GetOfflineDataFileNames();
        }

        /// <summary>
        /// Takes a name rather than a full path and returns the string with its invalid characters
        /// replaced, for use as a file or folder name.
        /// </summary>
        internal static string ReplaceInvalidChars(string name)
        {
            return FileService.ReplaceInvalidChars(name);
        }

        /// <summary>
        /// Returns nothing; its effect comes from the service call alone.
        /// </summary>
        internal static void BrowseFolder(string folder) => FileService.BrowseFolder(folder);

        internal static string GetFileName(string group) => FileService.GetFileName(group);
    }
}
