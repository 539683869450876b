namespace Daldevel.RemoteDesktopManager
{
    public enum Theme
    {
        Light,
        Dark,
    }
}
