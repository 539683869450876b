namespace Daldevel.RemoteDesktopManager
{
    [System.Flags]
    public enum OfflineMode
    {
        None = 0,
        ReadOffline = 1,
        ReadWriteOffline = 3,
        ReadLiveWriteOffline = 7,
        All = ReadLiveWriteOffline,
        Unknown = 8,
    }
}
