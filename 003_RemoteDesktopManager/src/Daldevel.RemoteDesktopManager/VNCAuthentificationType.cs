namespace Daldevel.RemoteDesktopManager
{
    public enum VNCAuthentificationType
    {
        Default,
    }
}
