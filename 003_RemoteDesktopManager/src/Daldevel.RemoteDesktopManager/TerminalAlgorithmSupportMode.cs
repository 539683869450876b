namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalAlgorithmSupportMode
    {
        CustomList,
    }
}
