using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The profiler's debug log: written to the trace listeners when the RDM_PROFILER environment variable names a level.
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
        #endregion

        #region Methods
        public static bool IsProfilerLevel(ProfilerLevel level)
        {
            return IsEnabled && level <= Level.Value;
        }

        public static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Normal)
        {
            if (IsProfilerLevel(level))
            {
                Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {text}");
            }
        }
        #endregion
    }
}
