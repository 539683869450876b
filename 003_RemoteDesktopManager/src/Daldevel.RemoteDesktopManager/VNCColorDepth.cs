namespace Daldevel.RemoteDesktopManager
{
    public enum VNCColorDepth
    {
        Default,
    }
}
