namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionDaldevelTerminalConnectionType
    {
        Default,
    }
}
