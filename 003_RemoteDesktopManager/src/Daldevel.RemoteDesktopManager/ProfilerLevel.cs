namespace Daldevel.RemoteDesktopManager
{
    public enum ProfilerLevel
    {
        Normal,
        Core,
        Verbose,
        Profiling,
        Size,
        OfflineMultiThreading,
    }
}
