namespace Daldevel.RemoteDesktopManager
{
    public enum LinuxUITheme
    {
        Light,
        Dark,
        DarkAccent,
        Graphite,
    }
}
