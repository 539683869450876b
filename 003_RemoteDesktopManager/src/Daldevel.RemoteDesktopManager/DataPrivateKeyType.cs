namespace Daldevel.RemoteDesktopManager
{
    public enum DataPrivateKeyType
    {
        None,
    }
}
