using System.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A slice of a dashboard pie chart: its label, its share (0 to 1) and its colour.
    /// </summary>
    public class HtmlDashboardPieChartValue
    {
        #region Constructors
        public HtmlDashboardPieChartValue(string label, float value, Color color)
        {
            this.Label = label;
            this.Value = value;
            this.Color = color;
        }
        #endregion

        #region Properties
        public Color Color { get; }

        public string Label { get; }

        public float Value { get; }
        #endregion
    }
}
