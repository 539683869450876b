namespace Daldevel.RemoteDesktopManager
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False,
        Inherit,
    }
}
