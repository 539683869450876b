namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the session types offered when an entry is added.
    /// </summary>
    public enum ConnectionCategory
    {
        Default,
    }
}
