namespace Daldevel.RemoteDesktopManager
{
    public enum AllowOffline
    {
        Allow,
        NotAllowed
    }
}
