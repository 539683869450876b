namespace Daldevel.RemoteDesktopManager
{
    public enum DuoCapability
    {
        None,
        Push,
        Phone,
        Sms
    }
}
