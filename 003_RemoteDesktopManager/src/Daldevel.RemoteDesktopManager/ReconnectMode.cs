namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a session is reconnected.
    /// </summary>
    public enum ReconnectMode
    {
        Default,
        Standalone
    }
}
