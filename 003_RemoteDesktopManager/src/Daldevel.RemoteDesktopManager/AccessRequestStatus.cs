namespace Daldevel.RemoteDesktopManager
{
    public enum AccessRequestStatus
    {
        Requested,
        Approved,
        Denied,
        Cancelled,
        Expired,
        Procesing,
    }
}
