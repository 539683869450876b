namespace Daldevel.RemoteDesktopManager
{
    public enum ShortcutOverlayMode
    {
        Default,
    }
}
