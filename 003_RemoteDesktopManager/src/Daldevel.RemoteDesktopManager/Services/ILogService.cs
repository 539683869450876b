namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ILogService
    {
        void LogDebug(string message, DebugLevel level);
    }
}
