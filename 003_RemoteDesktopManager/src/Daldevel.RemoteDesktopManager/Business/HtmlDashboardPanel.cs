using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A panel of an HTML dashboard: a title over the content that each kind of panel writes.
    /// </summary>
    public abstract class HtmlDashboardPanel
    {
        #region Constructors
        protected HtmlDashboardPanel(string title, string uri = null)
        {
            this.Title = title;
            this.Uri = uri;
        }
        #endregion

        #region Properties
        public string Title { get; }

        /// <summary>
        /// Where a click on the panel's title leads, if anywhere.
        /// </summary>
        public string Uri { get; }
        #endregion

        #region Methods
        public void WriteHtml(StringBuilder html)
        {
            html.Append("<div class=\"panel ").Append(this.CssClass).Append("\">");
            html.Append("<div class=\"panel-title\">").Append(HtmlDashboardGenerator.Link(this.Uri, HtmlUtils.HtmlEncode(this.Title))).Append("</div>");
            this.WriteContent(html);
            html.Append("</div>");
        }

        protected abstract string CssClass { get; }

        protected abstract void WriteContent(StringBuilder html);
        #endregion
    }
}
