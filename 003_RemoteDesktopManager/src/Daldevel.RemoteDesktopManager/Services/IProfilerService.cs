namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IProfilerService
    {
        void LogDebug(string text, ProfilerLevel level);
    }
}
