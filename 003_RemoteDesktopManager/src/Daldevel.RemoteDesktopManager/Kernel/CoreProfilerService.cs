using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The profiler service that the core hands out through BusinessManager: writes through <see cref="ProfileService"/>.
    /// </summary>
    public class CoreProfilerService : IProfilerService
    {
        #region Methods
        public void LogDebug(string text, ProfilerLevel level)
        {
            ProfileService.LogDebug(text, level);
        }
        #endregion
    }
}
