namespace Daldevel.RemoteDesktopManager
{
    public enum ViewMode
    {
        All,
        Favorites,
        Opened,
        Private,
        Recent,
    }
}
