namespace Daldevel.RemoteDesktopManager
{
    public enum VNCSelectDisplayMode
    {
        Index,
    }
}
