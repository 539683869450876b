namespace Daldevel.RemoteDesktopManager
{
    public enum SensitivePropertyType
    {
        Sensitive,
        Password
    }
}
