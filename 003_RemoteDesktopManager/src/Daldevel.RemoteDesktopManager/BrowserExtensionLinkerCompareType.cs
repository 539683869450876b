namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the browser extension compares a page address with an entry's address.
    /// </summary>
    public enum BrowserExtensionLinkerCompareType
    {
        Default
    }
}
