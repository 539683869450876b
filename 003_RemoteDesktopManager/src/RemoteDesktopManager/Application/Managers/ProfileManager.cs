/*
 * Forwards profiler state, level checks, debug logging and the viewer to ProfileService. The flags
 * and the CLEAR value are read from the service on every access.
 */
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ProfileManager
    {
        internal static string CLEAR => ProfileService.CLEAR;
        internal static bool IsEnabled => ProfileService.IsEnabled;
        internal static bool IsRemoteEnabled => ProfileService.IsRemoteEnabled;

        internal static void ShowViewer()
        {
            ProfileService.ShowViewer();
        }

        /// <summary>
        /// Lets callers test the level before building costly log text for LogDebug.
        /// </summary>
        internal static bool IsProfilerLevel(ProfilerLevel level)
        {
            return ProfileService.IsProfilerLevel(level);
        }

        /// <summary>
        /// Level defaults to ProfilerLevel.Normal when the caller gives none.
        /// </summary>
        internal static void LogDebug(string text, ProfilerLevel level = ProfilerLevel.Normal)
        {
            ProfileService.LogDebug(text, level);
        }
    }
}
