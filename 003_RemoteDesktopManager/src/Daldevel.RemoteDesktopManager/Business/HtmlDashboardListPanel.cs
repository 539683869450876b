using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A dashboard panel that lists entries or requests; with canApprove, each line has its approve and reject links.
    /// </summary>
    public class HtmlDashboardListPanel : HtmlDashboardPanel
    {
        #region Constructors
        public HtmlDashboardListPanel(string title, bool canApprove = false, string uri = null, HtmlDashboardListValue[] values = null)
            : base(title, uri)
        {
            this.CanApprove = canApprove;
            this.Values = values ?? new HtmlDashboardListValue[0];
        }
        #endregion

        #region Properties
        public bool CanApprove { get; }

        public HtmlDashboardListValue[] Values { get; }

        protected override string CssClass => "list";
        #endregion

        #region Methods
        protected override void WriteContent(StringBuilder html)
        {
            html.Append("<ul>");
            foreach (HtmlDashboardListValue value in this.Values)
            {
                html.Append("<li>");
                html.Append("<span class=\"image\">").Append(value.Image).Append("</span>");
                html.Append("<span class=\"name\">").Append(HtmlDashboardGenerator.Link(value.Uri, HtmlUtils.HtmlEncode(value.Name))).Append("</span>");
                if (!string.IsNullOrEmpty(value.Value))
                {
                    html.Append("<span class=\"value\">").Append(HtmlUtils.HtmlEncode(value.Value)).Append("</span>");
                }

                if (!string.IsNullOrEmpty(value.Description))
                {
                    html.Append("<span class=\"description\">").Append(HtmlUtils.HtmlEncode(value.Description)).Append("</span>");
                }

                if (this.CanApprove && !string.IsNullOrEmpty(value.UriApprove))
                {
                    html.Append("<span class=\"approve\">").Append(HtmlDashboardGenerator.Link(value.UriApprove, value.ImageApproveOverride)).Append("</span>");
                }

                if (this.CanApprove && !string.IsNullOrEmpty(value.UriReject))
                {
                    html.Append("<span class=\"reject\">").Append(HtmlDashboardGenerator.Link(value.UriReject, value.ImageRejectOverride)).Append("</span>");
                }

                html.Append("</li>");
            }

            html.Append("</ul>");
        }
        #endregion
    }
}
