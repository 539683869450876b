namespace Daldevel.RemoteDesktopManager.Forms
{
    /// <summary>
    /// The top-level widget of a view's Glade file: the views look it up by this name (nameof(MainView)).
    /// </summary>
    public static class MainView
    {
    }
}
