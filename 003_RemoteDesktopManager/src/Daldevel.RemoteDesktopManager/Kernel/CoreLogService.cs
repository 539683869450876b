using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The log service that the core hands out through BusinessManager: writes through <see cref="LogService"/>.
    /// </summary>
    public class CoreLogService : ILogService
    {
        #region Methods
        public void LogDebug(string message, DebugLevel level)
        {
            LogService.LogDebug(message, level);
        }
        #endregion
    }
}
