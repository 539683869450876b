namespace Daldevel.RemoteDesktopManager
{
    public enum RefreshConnectionsMode
    {
        Default,
        Normal,
        All,
    }
}
