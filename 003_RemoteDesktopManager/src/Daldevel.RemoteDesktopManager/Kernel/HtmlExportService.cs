using System.Text;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Writes the parts of an HTML export or report: the title section, the item blocks and the tables.
    /// </summary>
    public static class HtmlExportService
    {
        #region Methods
        /// <summary>
        /// The SVG image of the entry, in its full colours, for an HTML page.
        /// </summary>
        /// <summary>
        /// An HTML page that shows the entries: a title, then a table of the fields of each entry (every field in full mode).
        /// </summary>
        public static string Export(System.Collections.Generic.List<Business.Connection> connections, string title, Business.HtmlExportParameters parameters)
        {
            parameters = parameters ?? new Business.HtmlExportParameters();
            bool dark = parameters.Appearance == Business.HtmlExportAppearance.Dark;
            var content = new StringBuilder();

            content.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\"/>\r\n<style>\r\n")
                .AppendFormat("body {{ font-family: sans-serif; font-size: 10pt; background: {0}; color: {1}; }}\r\n", dark ? "#2b2b2b" : "#ffffff", dark ? "#e0e0e0" : "#202020")
                .Append(".row-table { border-collapse: collapse; width: 100%; }\r\n.row-table th, .row-table td { text-align: left; padding: 3px 6px; vertical-align: top; }\r\n")
                .Append(".title-section { display: flex; align-items: center; } .title-icon svg { width: 48px; height: 48px; margin-right: 12px; }\r\n")
                .Append("</style>\r\n")
                .AppendFormat("<title>{0}</title>\r\n", HtmlUtils.HtmlEncode(title))
                .Append("</head>\r\n<body>\r\n");

            foreach (Business.Connection connection in connections ?? new System.Collections.Generic.List<Business.Connection>())
            {
                if (connection == null)
                {
                    continue;
                }

                WriteTitleSection(connection.Name, connection.Group, GetImageFromConnection(connection), content);

                var rows = new System.Collections.Generic.List<string[]>
                {
                    new[] { Properties.UIResources.gbConnectionType, connection.ConnectionType.ToString() },
                    new[] { Properties.UIResources.lblFolder, connection.Group },
                    new[] { Properties.UIResources.gbHost, ConnectionTypeService.GetHost(connection) },
                    new[] { Properties.UIResources.gbUserName, connection.UserName },
                    new[] { Properties.UIResources.gbDescription, connection.Description }
                };

                if (parameters.Mode == Business.HtmlExportMode.Full)
                {
                    rows.Add(new[] { "ID", connection.ID.ToString() });
                    rows.Add(new[] { Properties.UIResources.gbKeyword, connection.MetaInformation?.Keywords });
                    rows.Add(new[] { Properties.UIResources.gbLogDate, connection.CreationDateTime?.ToString() });
                }

                if (parameters.ShowState)
                {
                    rows.Add(new[] { Properties.UIResources.lblState, ConnectionStateService.IsCheckedOut(connection, true) ? Properties.UIResources.lblCheckedOut : string.Empty });
                }

                WriteItemContentStart("entry", content);
                content.Append(GetRowTable(new string[0], rows.FindAll(r => !string.IsNullOrEmpty(r[1])).ToArray(), true));
                WriteItemContentEnd(content);
            }

            content.Append("</body>\r\n</html>\r\n");
            return content.ToString();
        }

        public static string GetImageFromConnection(Business.Connection connection)
        {
            return connection == null ? null : Managers.ImageResources.GetSvgRaw(connection.SvgName, Managers.ImagePaletteType.Full);
        }

        public static string GetRowTable(string[] headers, string[][] rows, bool htmlEncode)
        {
            var table = new StringBuilder();
            table.Append("  <table class=\"row-table\">\r\n    <tr>");
            foreach (var header in headers)
            {
                table.AppendFormat("<th>{0}</th>", HtmlUtils.HtmlEncode(header));
            }

            table.Append("</tr>\r\n");
            foreach (var row in rows)
            {
                table.Append("    <tr>");
                foreach (var value in row)
                {
                    table.AppendFormat("<td>{0}</td>", htmlEncode ? HtmlUtils.HtmlEncode(value) : value);
                }

                table.Append("</tr>\r\n");
            }

            table.Append("  </table>\r\n");
            return table.ToString();
        }

        public static void WriteItemContentEnd(StringBuilder content)
        {
            content.Append("</div>\r\n");
        }

        public static void WriteItemContentStart(string className, StringBuilder content)
        {
            content.AppendFormat("<div class=\"item-content {0}\">\r\n", HtmlUtils.HtmlEncode(className));
        }

        public static void WriteTitleSection(string title, string subtitle, string svg, StringBuilder content)
        {
            content.Append("<div class=\"title-section\">\r\n")
                .AppendFormat("  <div class=\"title-icon\">{0}</div>\r\n", svg)
                .AppendFormat("  <div class=\"title-text\"><h1>{0}</h1><h2>{1}</h2></div>\r\n", HtmlUtils.HtmlEncode(title), HtmlUtils.HtmlEncode(subtitle))
                .Append("</div>\r\n");
        }
        #endregion
    }
}
