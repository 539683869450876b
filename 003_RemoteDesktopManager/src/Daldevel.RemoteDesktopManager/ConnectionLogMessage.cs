namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kinds of entry log messages.
    /// </summary>
    public enum ConnectionLogMessage
    {
        ConnectionViewed,
        Opened
    }
}
