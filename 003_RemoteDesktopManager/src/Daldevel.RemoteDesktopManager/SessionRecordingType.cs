namespace Daldevel.RemoteDesktopManager
{
    public enum SessionRecordingType
    {
        None
    }
}
