namespace Daldevel.RemoteDesktopManager
{
    public enum TeamViewerConnectionType
    {
        Default,
    }
}
