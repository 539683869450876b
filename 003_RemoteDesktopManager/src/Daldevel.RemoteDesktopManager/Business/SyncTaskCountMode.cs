namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SyncTaskCountMode
    {
        CountOnly,
    }
}
