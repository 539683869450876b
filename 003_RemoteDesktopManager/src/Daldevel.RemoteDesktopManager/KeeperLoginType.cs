namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperLoginType
    {
        MasterPassword,
        Enterprise,
    }
}
