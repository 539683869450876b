namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLocalEcho
    {
        AskServer,
    }
}
