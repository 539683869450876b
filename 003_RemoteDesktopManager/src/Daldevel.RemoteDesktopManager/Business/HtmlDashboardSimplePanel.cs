using System.Drawing;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A dashboard panel that shows a count under an image, in a colour.
    /// </summary>
    public class HtmlDashboardSimplePanel : HtmlDashboardPanel
    {
        #region Constructors
        public HtmlDashboardSimplePanel(string title, string svgName, int count, Color? color = null, string uri = null)
            : base(title, uri)
        {
            this.SvgName = svgName;
            this.Count = count;
            this.Color = color;
        }
        #endregion

        #region Properties
        public Color? Color { get; }

        public int Count { get; }

        public string SvgName { get; }

        protected override string CssClass => "simple";
        #endregion

        #region Methods
        protected override void WriteContent(StringBuilder html)
        {
            string color = this.Color.HasValue ? ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(this.Color.Value.ToArgb())) : "currentColor";
            html.Append("<div class=\"count\" style=\"color:").Append(color).Append("\">");
            html.Append(ImageResources.GetSvgRaw(this.SvgName, color));
            html.Append("<span>").Append(HtmlDashboardGenerator.Link(this.Uri, this.Count.ToString())).Append("</span></div>");
        }
        #endregion
    }
}
