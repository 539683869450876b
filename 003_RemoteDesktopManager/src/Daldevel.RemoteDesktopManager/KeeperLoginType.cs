namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperLoginType
    {
        Enterprise,
    }
}
