namespace Daldevel.RemoteDesktopManager
{
    public enum VNCEncoding
    {
        Default,
    }
}
