namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a network adapter is shown: by its name or by its description.
    /// </summary>
    public enum NetworkAdapterDisplayName
    {
        All,
        Description
    }
}
