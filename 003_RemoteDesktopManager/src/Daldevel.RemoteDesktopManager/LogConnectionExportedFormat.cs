namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The file format of an export, as the log records it.
    /// </summary>
    public enum LogConnectionExportedFormat
    {
        Rdm,
        Json,
        Xml
    }
}
