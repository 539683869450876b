namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the folder types offered when an entry is added.
    /// </summary>
    public enum GroupCategory
    {
        Default,
    }
}
