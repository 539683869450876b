namespace Daldevel.RemoteDesktopManager
{
    public enum DateFilter
    {
        Last7Days,
        CustomDateRange
    }
}
