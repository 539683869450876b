/*
 * Card holding pie sectors, each with a color, a text and a float Percent; nothing enforces a
 * range or a total on the percentages.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardPieChartCard : DashboardCard
    {
        public PieSector[] PieSectors;

        public class PieSector
        {
            public string Color;
            public float Percent { get; set; }
            public string Text;
        }
    }
}
