namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDisplayMode
    {
        Normal,
        Embedded,
        External,
        EmbeddedOrExternal,
        Undocked,
        Full,
        Integrated,
        DataEntry,
        DistinctInstance,
        SingleInstance,
        EmbeddedExternalTool,
    }
}
