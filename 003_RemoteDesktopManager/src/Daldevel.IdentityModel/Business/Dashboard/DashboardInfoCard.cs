/*
 * Card adding a color, an integer count and SVG data.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardInfoCard : DashboardCard
    {
        public string Color;
        public int Count;
        public string SVGData;
    }
}
