namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The views of the favorite entries.
    /// </summary>
    public enum FavoriteView
    {
        Favorites
    }
}
