namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ReportCategory
    {
        Administration,
        Connection,
        Security
    }
}
