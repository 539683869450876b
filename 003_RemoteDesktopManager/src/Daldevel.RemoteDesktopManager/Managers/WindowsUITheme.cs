namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum WindowsUITheme
    {
        Default,
        VS10Dark
    }
}
