namespace Daldevel.RemoteDesktopManager.Business
{
    public class HtmlDashboardRow
    {
    }
}
