using System;
using System.Diagnostics;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The profiler's debug log: written to the trace listeners and to Profiler.log under the user's data folder when the
    /// RDM_PROFILER environment variable names a level.
    /// </summary>
    public static class ProfileService
    {
        #region Constants
        public const string CLEAR = "CLEAR";
        #endregion

        #region Properties
        public static bool IsEnabled => Level.HasValue;

        public static bool IsRemoteEnabled => false;

        private static ProfilerLevel? Level => Enum.TryParse(Environment.GetEnvironmentVariable("RDM_PROFILER"), true, out ProfilerLevel level) ? level : (ProfilerLevel?)null;

        private static string LogFileName => Path.Combine(FileService.LocalApplicationDirectory, "Profiler.log");
        #endregion

        #region Methods
        public static bool IsProfilerLevel(ProfilerLevel level)
        {
            return IsEnabled && level <= Level.Value;
        }

        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Normal)
        {
            if (!IsProfilerLevel(level))
            {
                return;
            }

            var line = $"{DateTime.Now:HH:mm:ss.fff} [{level}] {text}";
            Trace.WriteLine(line);
            File.AppendAllText(LogFileName, line + Environment.NewLine);
        }

        /// <summary>
        /// Opens the profiler's log in the desktop's viewer for text files.
        /// </summary>
        public static void ShowViewer()
        {
            if (!File.Exists(LogFileName))
            {
                File.WriteAllText(LogFileName, string.Empty);
            }

            Process.Start("xdg-open", LogFileName);
        }
        #endregion
    }
}
