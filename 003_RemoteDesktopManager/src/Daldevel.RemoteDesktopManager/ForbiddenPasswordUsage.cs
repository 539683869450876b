namespace Daldevel.RemoteDesktopManager
{
    public enum ForbiddenPasswordUsage
    {
        MasterUnsecure
    }
}
