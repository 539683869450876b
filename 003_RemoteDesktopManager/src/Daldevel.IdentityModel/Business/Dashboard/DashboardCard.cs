/*
 * Base card carrying only public Hyperlink and Title fields; subclasses add content.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardCard
    {
        public string Hyperlink;
        public string Title;
    }
}
