namespace Daldevel.RemoteDesktopManager
{
    public enum AccessRequestAction
    {
        Sync,
        Execute
    }
}
