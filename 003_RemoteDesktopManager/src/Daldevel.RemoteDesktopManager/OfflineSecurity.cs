namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineSecurity
    {
        Default,
        Enhanced,
        UseOfflinePassword,
    }
}
