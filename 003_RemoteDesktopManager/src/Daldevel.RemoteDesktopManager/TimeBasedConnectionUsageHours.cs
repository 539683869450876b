namespace Daldevel.RemoteDesktopManager
{
    public enum TimeBasedConnectionUsageHours
    {
        AllTheTimes,
        Workhours,
        AfterHours,
        SelectedTimes
    }
}
