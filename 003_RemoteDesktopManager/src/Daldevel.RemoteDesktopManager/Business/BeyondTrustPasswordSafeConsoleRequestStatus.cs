namespace Daldevel.RemoteDesktopManager.Business
{
    public enum BeyondTrustPasswordSafeConsoleRequestStatus
    {
        Pending,
        Granted,
        NotApproved,
        SessionLocked
    }
}
