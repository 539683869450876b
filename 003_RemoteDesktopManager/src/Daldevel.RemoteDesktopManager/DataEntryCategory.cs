namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the data entry types offered when an entry is added.
    /// </summary>
    public enum DataEntryCategory
    {
        Default,
    }
}
