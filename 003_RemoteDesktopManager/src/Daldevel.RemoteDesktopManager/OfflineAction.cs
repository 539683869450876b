namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineAction
    {
        NA,
        Add,
        Edit,
        Delete,
    }
}
