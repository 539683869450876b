namespace Daldevel.RemoteDesktopManager
{
    public enum SessionToolConnectionType
    {
        SSHShell,
    }
}
