namespace Daldevel.RemoteDesktopManager.Constants
{
    public enum SolrotiaNameFilteringMode
    {
        Contains,
        Equal,
    }
}
