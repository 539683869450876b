namespace Daldevel.RemoteDesktopManager
{
    public enum KeeperPrivateKeyType
    {
        None,
        DomainHost,
        FilePathOfPrivateKeyKeeperField,
    }
}
