namespace Daldevel.RemoteDesktopManager
{
    public enum VendorMode
    {
        Default,
        Linked,
    }
}
