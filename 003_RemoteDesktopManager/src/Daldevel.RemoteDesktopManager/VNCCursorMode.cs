namespace Daldevel.RemoteDesktopManager
{
    public enum VNCCursorMode
    {
        Default,
    }
}
