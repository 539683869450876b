namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Who records a session.
    /// </summary>
    public enum SessionRecordingMode
    {
        Default,
        Personal
    }
}
