namespace Daldevel.RemoteDesktopManager
{
    public enum TimeBasedConnectionUsageDays
    {
        AllTheTime,
        Workweek,
        Weekend,
        SelectedDays
    }
}
