namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of item that an entry type belongs to.
    /// </summary>
    public enum ItemTypeEnum
    {
        Connection,
        Credential,
        DataEntry,
        Document,
        Group,
        MacroScriptTool,
        VPN
    }
}
