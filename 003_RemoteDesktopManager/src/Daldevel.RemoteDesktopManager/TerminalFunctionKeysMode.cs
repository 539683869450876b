namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalFunctionKeysMode
    {
        Normal,
    }
}
