namespace Daldevel.RemoteDesktopManager
{
    public enum Gender
    {
        Default,
    }
}
