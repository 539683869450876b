using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A row of panels of an HTML dashboard.
    /// </summary>
    public class HtmlDashboardRow
    {
        #region Constructors
        public HtmlDashboardRow()
        {
        }

        public HtmlDashboardRow(HtmlDashboardPanel[] panels)
        {
            this.Panels.AddRange(panels ?? new HtmlDashboardPanel[0]);
        }
        #endregion

        #region Properties
        public List<HtmlDashboardPanel> Panels { get; } = new List<HtmlDashboardPanel>();
        #endregion
    }
}
