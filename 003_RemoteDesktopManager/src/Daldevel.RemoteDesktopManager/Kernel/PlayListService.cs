using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The play list of the sessions that were open when the application closed, to open them again.
    /// </summary>
    public static class PlayListService
    {
        #region Properties
        public static string OpenedConnectionsFileName => Path.Combine(FileService.LocalApplicationDirectory, "OpenedConnections.txt");
        #endregion

        #region Methods
        public static string[] LoadOpenedConnections()
        {
            return File.Exists(OpenedConnectionsFileName) ? File.ReadAllLines(OpenedConnectionsFileName).Where(l => l.Length > 0).ToArray() : new string[0];
        }

        public static void SaveOpenedConnections()
        {
            var ids = OpenedConnectionService.OpenedConnections.Select(c => c.ID.ToString()).Distinct().ToArray();
            File.WriteAllLines(OpenedConnectionsFileName, ids);
            OptionService.Options.LastOpenedPlayList = OpenedConnectionsFileName;
        }
        #endregion
    }
}
