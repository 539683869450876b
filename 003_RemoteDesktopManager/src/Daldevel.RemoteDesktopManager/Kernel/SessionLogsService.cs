using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The session logs that the program keeps itself: one file per entry, in the SessionLogs folder of the local application directory.
    /// </summary>
    public static class SessionLogsService
    {
        #region Constants
        private const string FOLDER_NAME = "SessionLogs";
        #endregion

        #region Methods
        /// <summary>
        /// Deletes the session log of the entry, so that its new session starts a new one.
        /// </summary>
        public static void DeleteLogFile(Connection connection)
        {
            string path = GetLogFilePath(connection);

            try
            {
                if (path != null && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                LogService.LogError(exception);
            }
        }

        public static string GetLogFilePath(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            string folder = Path.Combine(FileService.LocalApplicationDirectory, FOLDER_NAME);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, connection.ID.ToString("N") + ".log");
        }
        #endregion
    }
}
