using System.Linq;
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
                .Append(".tag { border: 1px solid #888888; border-radius: 3px; padding: 0 4px; margin-right: 4px; }\r\n")
                .Append("</style>\r\n")
                .AppendFormat("<title>{0}</title>\r\n", HtmlUtils.HtmlEncode(title))
                .Append("</head>\r\n<body>\r\n");

            foreach (Business.OverviewEntry entry in BuildOverview(connections, parameters).Entries)
            {
                WriteTitleSection(entry.Title, entry.SubTitle, entry.Image, content);
                WriteItemContentStart("entry", content);
                content.Append(GetOverviewTable(entry.GeneralRows.Concat(entry.ConnectionRows).Concat(entry.AdditionalInfoRows).ToArray()));
                WriteItemContentEnd(content);
            }

            content.Append("</body>\r\n</html>\r\n");
            return content.ToString();
        }

        /// <summary>
        /// The overview of each entry: its general rows (kind, folder, description), its connection rows (host, user name,
        /// domain, a masked password, its web link) and its additional rows (tags, state), the empty ones left out.
        /// </summary>
        public static Business.OverviewModel BuildOverview(System.Collections.Generic.IEnumerable<Business.Connection> connections, Business.HtmlExportParameters parameters)
        {
            var entries = new System.Collections.Generic.List<Business.OverviewEntry>();

            foreach (Business.Connection connection in connections ?? new Business.Connection[0])
            {
                if (connection == null)
                {
                    continue;
                }

                var general = new System.Collections.Generic.List<Business.OverviewRow>
                {
                    Row(Properties.UIResources.gbConnectionType, GetKindName(connection)),
                    Row(Properties.UIResources.lblFolder, connection.Group),
                    Row(Properties.UIResources.gbDescription, connection.Description),
                };

                if (parameters.Mode == Business.HtmlExportMode.Full)
                {
                    general.Add(Row("ID", connection.ID.ToString()));
                    general.Add(Row(Properties.UIResources.gbLogDate, connection.CreationDateTime?.ToString()));
                }

                string userName = FirstOf(ConnectionService.ExtractUserName(connection, false), ConnectionTypeService.GetHostUserName(connection, false), connection.DataEntry.WebUserName);
                string password = FirstOf(ConnectionService.ExtractPassword(connection, false), ConnectionTypeService.GetHostPassword(connection, false), connection.DataEntry.WebPassword);
                var rows = new System.Collections.Generic.List<Business.OverviewRow>
                {
                    Row(Properties.UIResources.gbHost, FirstOf(ConnectionTypeService.GetHost(connection), Business.Connection.IsTerminalType(connection.ConnectionType) ? connection.Terminal.Host : null)),
                    Row(Properties.UIResources.gbUserName, userName),
                    Row(Properties.UIResources.lblDomain, FirstOf(ConnectionService.ExtractDomain(connection, false), ConnectionTypeService.GetHostDomain(connection, false), connection.DataEntry.WebDomain)),
                };

                if (!string.IsNullOrEmpty(password))
                {
                    rows.Add(new Business.OverviewRowPassword(Properties.UIResources.lblPassword, password, System.Guid.NewGuid().ToString().ToSecureString(), false));
                }

                if (!string.IsNullOrEmpty(connection.DataEntry.Url))
                {
                    rows.Add(new Business.OverviewRowHref { Label = Properties.UIResources.lblUrl, Value = connection.DataEntry.Url, Href = connection.DataEntry.Url });
                }

                var additional = new System.Collections.Generic.List<Business.OverviewRow>();
                string[] keywords = (connection.MetaInformation?.Keywords ?? string.Empty).Split(new[] { ' ', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (keywords.Length > 0)
                {
                    additional.Add(new Business.OverviewRowKeyword { Label = Properties.UIResources.gbKeyword, Value = string.Join(" ", keywords), Keywords = keywords });
                }

                if (parameters.ShowState && ConnectionStateService.IsCheckedOut(connection, true))
                {
                    additional.Add(Row(Properties.UIResources.lblState, Properties.UIResources.lblCheckedOut));
                }

                entries.Add(new Business.OverviewEntry
                {
                    Title = connection.Name,
                    SubTitle = connection.Group,
                    Image = GetImageFromConnection(connection),
                    GeneralRows = general.FindAll(row => !string.IsNullOrEmpty(row.Value)).ToArray(),
                    ConnectionRows = rows.FindAll(row => !string.IsNullOrEmpty(row.Value)).ToArray(),
                    AdditionalInfoRows = additional.ToArray(),
                });
            }

            return new Business.OverviewModel { Entries = entries.ToArray() };
        }

        /// <summary>
        /// A table of overview rows, each shown as its kind says: a password masked, a link, tags.
        /// </summary>
        public static string GetOverviewTable(Business.OverviewRow[] rows)
        {
            var values = new System.Collections.Generic.List<string[]>();

            foreach (Business.OverviewRow row in rows)
            {
                string value;
                if (row is Business.OverviewRowPassword)
                {
                    value = new string('\u2022', 8);
                }
                else if (row is Business.OverviewRowHref href)
                {
                    value = string.Format("<a href=\"{0}\">{1}</a>", HtmlUtils.HtmlEncode(href.Href), HtmlUtils.HtmlEncode(href.Value));
                }
                else if (row is Business.OverviewRowKeyword keyword)
                {
                    value = string.Join(" ", System.Array.ConvertAll(keyword.Keywords, tag => "<span class=\"tag\">" + HtmlUtils.HtmlEncode(tag) + "</span>"));
                }
                else
                {
                    value = HtmlUtils.HtmlEncode(row.Value);
                }

                values.Add(new[] { HtmlUtils.HtmlEncode(row.Label), value });
            }

            return values.Count == 0 ? string.Empty : GetRowTable(new string[0], values.ToArray(), false);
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
        /// <summary>
        /// The name of the entry's kind: its credential, document, data entry or contact kind, else its type.
        /// </summary>
        private static string GetKindName(Business.Connection connection)
        {
            Business.BaseConnectionTypeDescriptor kind;
            switch (connection.ConnectionType)
            {
                case ConnectionType.Credential:
                    kind = CredentialTypeService.Find(connection);
                    break;
                case ConnectionType.Document:
                    kind = DocumentTypeService.Find(connection);
                    break;
                case ConnectionType.DataEntry:
                    kind = DataEntryConnectionTypeService.Find(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
                    break;
                case ConnectionType.Contact:
                    kind = ContactTypeService.Find(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
                    break;
                default:
                    kind = null;
                    break;
            }

            return string.IsNullOrEmpty(kind?.Name) ? ConnectionTypeService.GetTypeName(connection) : kind.Name;
        }

        private static string FirstOf(params string[] values)
        {
            return System.Array.Find(values, value => !string.IsNullOrEmpty(value)) ?? string.Empty;
        }

        private static Business.OverviewRow Row(string label, string value)
        {
            return new Business.OverviewRow { Label = label, Value = value };
        }
        #endregion
    }
}
