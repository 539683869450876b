namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalBackspaceKeyMode
    {
        Normal,
    }
}
