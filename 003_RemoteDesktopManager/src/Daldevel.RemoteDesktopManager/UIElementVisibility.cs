namespace Daldevel.RemoteDesktopManager
{
    public enum UIElementVisibility
    {
        Auto,
        Show,
        OnlyWhenMinimized,
    }
}
