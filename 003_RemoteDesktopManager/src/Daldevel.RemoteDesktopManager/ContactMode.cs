namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where the contact information of an entry comes from.
    /// </summary>
    public enum ContactMode
    {
        Default,
        UsePrivateEntry,
        View
    }
}
