using System.Drawing;
using System.Globalization;
using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A dashboard panel that draws its values as a pie chart, with a legend.
    /// </summary>
    public class HtmlDashboardPieChartPanel : HtmlDashboardPanel
    {
        #region Constructors
        public HtmlDashboardPieChartPanel(string title, string uri, HtmlDashboardPieChartValue[] values)
            : base(title, uri)
        {
            this.Values = values ?? new HtmlDashboardPieChartValue[0];
        }
        #endregion

        #region Properties
        public HtmlDashboardPieChartValue[] Values { get; }

        protected override string CssClass => "pie";
        #endregion

        #region Methods
        protected override void WriteContent(StringBuilder html)
        {
            var gradient = new StringBuilder();
            float start = 0f;
            foreach (HtmlDashboardPieChartValue value in this.Values)
            {
                float end = start + value.Value * 100f;
                if (gradient.Length > 0)
                {
                    gradient.Append(", ");
                }

                gradient.AppendFormat(CultureInfo.InvariantCulture, "{0} {1:0.##}% {2:0.##}%", ToHtml(value.Color), start, end);
                start = end;
            }

            html.Append("<div class=\"chart\" style=\"width:160px;height:160px;border-radius:50%;background:conic-gradient(").Append(gradient).Append(")\"></div>");
            html.Append("<ul class=\"legend\">");
            foreach (HtmlDashboardPieChartValue value in this.Values)
            {
                html.Append("<li><span class=\"swatch\" style=\"background:").Append(ToHtml(value.Color)).Append("\"></span>").Append(HtmlUtils.HtmlEncode(value.Label)).Append("</li>");
            }

            html.Append("</ul>");
        }

        private static string ToHtml(Color color)
        {
            return ColorTranslator.ToHtml(Color.FromArgb(color.ToArgb()));
        }
        #endregion
    }
}
