namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalHomeEndKeyMode
    {
        Normal,
    }
}
