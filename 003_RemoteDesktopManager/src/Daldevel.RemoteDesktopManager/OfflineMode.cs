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
        NotAvailable = 16,
        Disable = 32,
        Enable = 64,
        IfAvailable = 32,
        /// <summary>
        /// Asked of a data source (Go Offline / Go Online shown): it may be used offline in some way, that is read at least.
        /// </summary>
        Mixed = ReadOffline,
        NotSpecified = 256,
        Automatic = 512,
        Disabled = Disable,
        ReadOnly = ReadOffline,
        Online = 1024,
        Ping = 2048,
        Reconnect = 4096,
        OfflineStatusRestore = 8192
    }
}
