namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ReportType
    {
        PasswordAnalyzer,
        SharedConnectionLog,
        SQLPermissionReport,
        UserActivity,
        VPNEntryUsage
    }
}
