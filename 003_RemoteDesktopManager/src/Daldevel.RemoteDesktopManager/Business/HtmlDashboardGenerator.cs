using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Writes an HTML dashboard: its title, its warnings with their action links, then its rows of panels.
    /// </summary>
    public class HtmlDashboardGenerator
    {
        #region Constants
        private const string Style = "body{font-family:sans-serif;margin:12px}.row{display:flex;flex-wrap:wrap;gap:12px;margin-bottom:12px}"
            + ".panel{border:1px solid #ccc;border-radius:6px;padding:8px;min-width:160px}.panel-title{font-weight:bold;margin-bottom:6px}"
            + ".count span{font-size:2em;margin-left:6px}.warning{background:#fff3cd;border:1px solid #ffe08a;padding:6px;margin-bottom:6px}"
            + ".warning a{margin-left:12px}ul{list-style:none;padding:0;margin:0}li span{margin-right:6px}.swatch{display:inline-block;width:10px;height:10px}";
        #endregion

        #region Methods
        /// <summary>
        /// The dashboard's HTML; with fullPage, a whole page with its style, otherwise only the dashboard's body.
        /// </summary>
        public string Generate(HtmlDashboardDefinition definition, bool fullPage)
        {
            var html = new StringBuilder();
            if (fullPage)
            {
                html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>").Append(Style).Append("</style></head><body>");
            }

            html.Append("<h1>").Append(HtmlUtils.HtmlEncode(definition.Title)).Append("</h1>");
            foreach (DashboardWarning warning in definition.Warnings ?? new DashboardWarning[0])
            {
                if (warning == null)
                {
                    continue;
                }

                html.Append("<div class=\"warning\" id=\"").Append(HtmlUtils.HtmlEncode(warning.Id)).Append("\">").Append(HtmlUtils.HtmlEncode(warning.Message));
                foreach (ActionButton button in warning.ActionButtons ?? new ActionButton[0])
                {
                    html.Append(Link(button.Url, HtmlUtils.HtmlEncode(button.LinkMessage)));
                }

                html.Append("</div>");
            }

            foreach (HtmlDashboardRow row in definition.Rows)
            {
                html.Append("<div class=\"row\">");
                foreach (HtmlDashboardPanel panel in row.Panels)
                {
                    panel.WriteHtml(html);
                }

                html.Append("</div>");
            }

            if (fullPage)
            {
                html.Append("</body></html>");
            }

            return html.ToString();
        }

        internal static string Link(string uri, string content)
        {
            return string.IsNullOrEmpty(uri) ? content : "<a href=\"" + HtmlUtils.HtmlEncode(uri) + "\">" + content + "</a>";
        }
        #endregion
    }
}
