namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The way an entry's settings window was opened.
    /// </summary>
    public enum ConnectionEditMode
    {
        Default,
        Normal,
        New,
        View,
        CheckOut,
        AddSubConnection
    }
}
