/*
 * Card that adds a list of DashboardEntryItem rows to the base title.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardEntryCard : DashboardCard
    {
        public DashboardEntryItem[] Items;
    }
}
