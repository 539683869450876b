namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalKeypadMode
    {
        Normal,
    }
}
