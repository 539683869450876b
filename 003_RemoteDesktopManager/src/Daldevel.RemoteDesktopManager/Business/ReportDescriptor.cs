/*
 * Base type for reports: each subclass sets its identity and display fields in its constructor and
 * overrides GetData and Generate. Execute runs Configure, GetData and Generate in that order and
 * opens the resulting HTML in a report viewer, while Refresh reruns only GetData and Generate with
 * parameters it is given. The static helpers build HTML by appending fragments to a caller's
 * StringBuilder, find report CSS from a per-report option or embedded resources, turn connection
 * images into inline SVG or base64 PNG markup, and register Handlebars helpers for template-based
 * reports. The large and small icons are built on first read and kept in fields.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Reports;
using HandlebarsDotNet;
using System.Web;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

using Daldevel.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class ReportDescriptor
    {
        #region Variables

        /// <summary>
        /// Icon caches: each stays null until its property is first read and is not cleared
        /// afterwards, so changing SvgName after that does not change an icon already built.
        /// </summary>
        private Image imageLarge = null;
        private Image imageSmall = null;
        /// <summary>
        /// Backing field for Title; while it is null or empty, Title falls back to Name.
        /// </summary>
        private string title = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults that subclass constructors, which run after this one, may overwrite; for
        /// example, the shared connection log report replaces the CSS name.
        /// </summary>
        protected ReportDescriptor()
        {
            this.IsCustomizable = true;
            this.CssName = "ReportCss";
        }
        #endregion

        #region Properties

        public ReportCategory Category { get; protected set; }

        public string CssName { get; protected set; }

        public string Description { get; protected set; }

        /// <summary>
        /// Only this initializer assigns the value and the setter is private, so both icons are
        /// always requested with the Theme palette.
        /// </summary>
        public ImagePaletteType ImagePaletteType { get; private set; } = ImagePaletteType.Theme;

        /// <summary>
        /// Display invisible column when running a report
        /// </summary>
        public bool ExportInvisibleColumns { get; protected set; }

        public Image ImageLarge
        {
            get
            {
                // Built on first read; a report with no SvgName gets the generic report SVG
                // instead.
                if (imageLarge == null)
                {
                    if (string.IsNullOrEmpty(this.SvgName))
                    {
                        imageLarge = ImageResources.GetSvgLargeImage(SvgNames.Report, this.ImagePaletteType);
                    }
                    else
                    {
                        imageLarge = ImageResources.GetSvgLargeImage(this.SvgName, this.ImagePaletteType);
                    }
                }
                return imageLarge;
            }
        }
        public Image ImageSmall
        {
            get
            {
                if (imageSmall == null)
                {
                    if (string.IsNullOrEmpty(this.SvgName))
                    {
                        imageSmall = ImageResources.GetSvgSmallImage(SvgNames.Report, this.ImagePaletteType);
                    }
                    else
                    {
                        imageSmall = ImageResources.GetSvgSmallImage(this.SvgName, this.ImagePaletteType);
                    }
                }
                return imageSmall;
            }
        }

        public bool IsCustomizable { get; protected set; }
        public bool IsSecuritySupported { get; protected set; }
        /// <summary>
        /// Default is shown to everyone; subclasses override it to hide reports whose data source
        /// or user rights do not allow them.
        /// </summary>
        public virtual bool IsVisible
        {
            get { return true; }
        }

        public string Name { get; protected set; }

        public Guid ReportID { get; protected set; }

        public ReportType ReportType { get; protected set; }
        public string SvgName { get; protected set; }
        /// <summary>
        /// With title never set and Name "Audit", Title returns "Audit"; a non-empty title set by a
        /// subclass takes precedence.
        /// </summary>
        public virtual string Title
        {
            get
            {
                if (String.IsNullOrEmpty(title))
                    return this.Name;
                else
                    return title;
            }
            protected set { title = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Tries three sources in order and returns the first non-empty text: the per-report CSS
        /// option stored for reportID, then an embedded resource in the CSS resource folder named
        /// defaultFileName with ".css" appended when it lacks that ending, then defaultFileName
        /// taken as a complete resource name. With forceCSSTag true the text is passed through
        /// PrepareCssText before returning; when nothing is found the result is an empty string. A
        /// full resource name, such as the one GetHtmlStyle returns, is matched as given only by
        /// the third lookup. If no per-report CSS exists, a null defaultFileName throws at
        /// EndsWith.
        /// </summary>
        public static string GetCssText(string defaultFileName, Guid reportID, bool forceCSSTag = true)
        {
            var css = ReportService.GetOptionReportCSS(reportID);
            if (!string.IsNullOrEmpty(css))
            {
                if (forceCSSTag)
                    return ManifestManager.PrepareCssText(css);
                else
                    return css;
            }

            css = ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.CSS." + defaultFileName + (!defaultFileName.EndsWith(".css") ? ".css" : string.Empty));
            if (!string.IsNullOrEmpty(css))
            {
                if (forceCSSTag)
                    return ManifestManager.PrepareCssText(css);
                else
                    return css;
            }

            css = ManifestManager.GetText(defaultFileName);
            if (!string.IsNullOrEmpty(css))
            {
                if (forceCSSTag)
                    return ManifestManager.PrepareCssText(css);
                else
                    return css;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a complete embedded resource name for the export stylesheet, picking the dark
        /// variant only for the VS10Dark theme; callers pass it on to GetCssText.
        /// </summary>
        public static string GetHtmlStyle()
        {
            if (ThemeManager.Theme == WindowsUITheme.VS10Dark)
            {
                return "Daldevel.RemoteDesktopManager.Resources.CSS.black.ExportHtmlStyleBlack.css";
            }
            else
            {
                return "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css";
            }
        }

        public static void HandlebarsConnectionInfo()
        {
            // Block helper: the first argument must be a ConnectionInformation, and the block is
            // rendered with the result of GetAll() as its context. Registration goes to the static
            // Handlebars environment, so it applies to any template compiled afterwards that uses
            // the name.
            Handlebars.RegisterHelper("connectionInfo", (houtput, options, context, arguments) =>
            {
                var instance = arguments.At<ConnectionInformation>(0);
                options.Template(houtput, instance.GetAll());
            });
        }
        public static void HandlebarsEq()
        {
            Handlebars.RegisterHelper("eq", (houtput, options, context, arguments) =>
            {
                // The second argument is read with an "as" cast, so a non-string value becomes
                // null and only matches when the first argument is null as well. On a match the
                // main block renders, otherwise the else block, both with the unchanged context.
                var contextString = arguments.At<string>(0);
                var valueString = arguments[1] as string;

                if (contextString == valueString)
                    options.Template(houtput, context);
                else
                    options.Inverse(houtput, context);
            });
        }

        public static void HandlebarsLookup()
        {
            Handlebars.RegisterHelper("lookupContext", (houtput, options, context, arguments) =>
            {
                // Writes the first argument with WriteSafeString, so the text goes into the output
                // without HTML encoding.
                houtput.WriteSafeString(arguments.At<string>(0));
            });
        }

        /// <summary>
        /// Default returns an empty parameter object; an override that returns null cancels Execute
        /// before any data is read.
        /// </summary>
        public virtual ReportParameterInfo Configure()
        {
            return new ReportParameterInfo();
        }

        /// <summary>
        /// Display the report result in a new tab(Report UI)
        /// </summary>
        public virtual bool Execute(bool undocked = false)
        {
            // Each stage can stop the run: null parameters, null data, or a result with empty
            // content makes Execute return false without logging or opening a viewer. Only a
            // result with content is logged and shown, with the small icon.
            var reportParameterInfo = this.Configure();
            if (reportParameterInfo == null)
                return false;

            var data = this.GetData(reportParameterInfo);
            if (data == null)
                return false;

            var result = this.Generate(data, reportParameterInfo);
            if (result == null || string.IsNullOrEmpty(result.Content))
                return false;

            LogManager.LogReportOpened(this);
            EmbeddedViewService.OpenReportViewer(this, result, this.ImageSmall);

            return true;
        }

        /// <summary>
        /// Unlike Execute there are no checks here: null data is passed straight to Generate, and
        /// the subclasses shown answer that with a result whose Content is null.
        /// </summary>
        public virtual ReportResult Refresh(ReportParameterInfo reportParameterInfo)
        {
            var data = this.GetData(reportParameterInfo);
            return this.Generate(data, reportParameterInfo);
        }

        /// <summary>
        /// Returns image markup for a connection, trying in order: the connection's own image as a
        /// base64 PNG tag, the built-in SVG in the connection's own color or else in the
        /// descriptor's palette (Full when no descriptor is found), the custom SVG in the custom
        /// color, and finally the custom large image as a base64 PNG tag. A null connection gives
        /// null.
        /// </summary>
        protected static string GetImageFromConnection(Connection connection)
        {
            string image = null;

            if (connection == null)
                return null;

            // A stored image is used only when it also has an MD5; if the PNG conversion fails,
            // the data URI is built with an empty payload.
            if (connection.HasImage && !string.IsNullOrEmpty(connection.ImageMD5))
            {
                image = "<image src=\"data:image/png;base64," + GetImageToBase64(GetLargeImage(connection)) + "\" />";
            }
            else
            {
                var descriptor = ConnectionTypeManager.GetDescriptor(connection);
                if (ImageService.IsDefaultColoredImage(connection))
                {
                    var color = ImageService.GetColorFromImageName(connection.ImageName);
                    if (color != null)
                        image = ImageResources.GetSvgRaw(connection.SvgName, color);
                }
                // Reached when the connection is not a default colored image or no color could be
                // read from its image name.
                if (image == null)
                    image = ImageResources.GetSvgRaw(connection.SvgName, descriptor?.ImagePaletteType ?? ImagePaletteType.Full);

                // A built-in SVG ends the search here, so custom images are looked up only when it
                // is missing.
                if (!string.IsNullOrEmpty(image))
                    return image;

                image = ImageResources.GetCustomSvgRaw(connection.SvgName, CustomImageService.GetCustomImageColorHex(connection.ImageName));
                if (string.IsNullOrEmpty(image))
                {
                    var customImage = CustomImageService.LoadCustomLargeImage(connection.ImageName);
                    if (customImage != null)
                        image = "<image src=\"data:image/png;base64," + GetImageToBase64(customImage) + "\" />";
                }
            }

            return image;
        }

        /// <summary>
        /// Joins the optional id and class into one attribute string, e.g. id "t1" and class "grid"
        /// give id="t1" class="grid". With both empty the result is an empty string, which every
        /// caller checks to write the bare tag instead.
        /// </summary>
        protected static string HtmlAttributes(string id, string classId = null)
        {
            string attributes = string.Empty;
            if (!string.IsNullOrEmpty(id))
            {
                attributes += string.Format(" id=\"{0}\"", id);
            }
            if (!string.IsNullOrEmpty(classId))
            {
                attributes += string.Format(" class=\"{0}\"", classId);
            }
            return attributes.Trim();
        }
        /// <summary>
        /// Closes the body and html elements that HtmlHeader opens; the two must be used as a pair
        /// around the report content.
        /// </summary>
        protected static void HtmlFooter(StringBuilder content)
        {
            content.AppendLine(@"</body>")
                   .AppendLine(@"</html>");
        }
        /// <summary>
        /// The value is inserted into the heading as given, so it may carry markup; the h2 and h3
        /// helpers below follow the same pattern.
        /// </summary>
        protected static void HtmlH1(StringBuilder content, string value, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <h1>{0}</h1>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <h1 {0}>{1}</h1>\r\n", attributes, value);
            }
        }
        protected static void HtmlH2(StringBuilder content, string value, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <h2>{0}</h2>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <h2 {0}>{1}</h2>\r\n", attributes, value);
            }
        }
        protected static void HtmlH3(StringBuilder content, string value, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <h3>{0}</h3>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <h3 {0}>{1}</h3>\r\n", attributes, value);
            }
        }

        /// <summary>
        /// Writes the document type, a head with the HTML-encoded title and the stylesheet, and
        /// opens the body, which HtmlFooter later closes. Light and any theme not listed use the
        /// default stylesheet, and only Dark selects the black variant.
        /// </summary>
        protected static void HtmlHeader(StringBuilder content, string title, Guid reportID)
        {
            string cssFile;
            switch (UIService.Theme)
            {
                case Theme.Light:
                    cssFile = "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css";
                    break;
                case Theme.Dark:
                    cssFile = "Daldevel.RemoteDesktopManager.Resources.CSS.black.ExportHtmlStyleBlack.css";
                    break;
                default:
                    cssFile = "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css";
                    break;
            }
            // Resolved through GetCssText, so a CSS option saved for this report ID replaces the
            // theme stylesheet.
            string cssText = GetCssText(cssFile, reportID);
            content.AppendLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd""")
                .AppendLine(@"<html xmlns=""http://www.w3.org/1999/xhtml"">")
                .AppendLine(@"<head>")
                .AppendLine(@"<meta http-equiv=""Content-Type"" content=""text/html;"" charset=utf8"" />")
                .AppendFormat("<title>{0}</title>", HtmlUtils.HtmlEncode(title))
                .AppendLine(@"<meta charset=""UTF-8"">")
                .Append(cssText)
                .AppendLine(@"</head>")
                .AppendLine(@"<body>");
        }

        /// <summary>
        /// List item and list helpers write bare tags; callers must balance each start with its
        /// end.
        /// </summary>
        protected static void HtmlLiEnd(StringBuilder content)
        {
            content.Append("    </li>\r\n");
        }
        protected static void HtmlLiStart(StringBuilder content)
        {
            content.Append("    <li>\r\n");
        }
        /// <summary>
        /// Writes a whole cell on one line; HtmlTableColumnStart and HtmlTableColumnEnd are for
        /// cells whose content is appended in between.
        /// </summary>
        protected static void HtmlTableColumn(StringBuilder content, string value, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <td>{0}</td>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <td {0}>{1}</td>\r\n", attributes, value);
            }
        }
        protected static void HtmlTableColumnEnd(StringBuilder content)
        {
            content.Append("    </td>\r\n");
        }
        /// <summary>
        /// The value becomes both the link text and its tooltip, and link is placed in the
        /// connection query parameter of a fixed internal address.
        /// </summary>
        protected static void HtmlTableColumnLink(StringBuilder content, string value, string link, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            value = string.Format("<a href=\"http://internal.rdm.example?connection={1}\" title=\"{0}\">{0}</a>", value, link);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <td>{0}</td>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <td {0}>{1}</td>\r\n", attributes, value);
            }
        }

        protected static void HtmlTableColumnStart(StringBuilder content, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.Append("    <td>\r\n");
            }
            else
            {
                content.AppendFormat("    <td {0}>\r\n", attributes);
            }
        }
        protected static void HtmlTableColumnURL(StringBuilder content, string value, Connection connection, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            // The link target comes from the protocol handler with the Link action, so the anchor
            // points to the connection itself rather than to a web page.
            var link = ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.Link);
            value = string.Format("<a href=\"{1}\" title=\"{0}\">{0}</a>", value, link);
            if (string.IsNullOrEmpty(attributes))
            {
                content.AppendFormat("    <td>{0}</td>\r\n", value);
            }
            else
            {
                content.AppendFormat("    <td {0}>{1}</td>\r\n", attributes, value);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this one appends no line break after the tag.
        /// </summary>
        protected static void HtmlTableEnd(StringBuilder content)
        {
            content.Append(@"  </table>");
        }
        /// <summary>
        /// The header is written as an ordinary row of td cells, and null or empty captions are
        /// skipped, so {"Name", "", "Host"} gives two cells; data rows must leave out the same
        /// columns to stay aligned.
        /// </summary>
        protected static void HtmlTableHeader(StringBuilder content, string[] strings, string classId = null)
        {
            ReportDescriptor.HtmlTableRowStart(content, classId);
            foreach (var value in strings)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ReportDescriptor.HtmlTableColumn(content, value);
                }
            }
            ReportDescriptor.HtmlTableRowEnd(content);
        }
        protected static void HtmlTableRowEnd(StringBuilder content)
        {
            content.Append("  </tr>\r\n");
        }
        protected static void HtmlTableRowStart(StringBuilder content, string classId = null)
        {
            // Rows only take a class; no id is ever passed.
            var attributes = ReportDescriptor.HtmlAttributes(null, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.Append("  <tr>\r\n");
            }
            else
            {
                content.AppendFormat("  <tr {0}>\r\n", attributes.Trim());
            }
        }
        protected static void HtmlTableStart(StringBuilder content, string id = null, string classId = null)
        {
            var attributes = ReportDescriptor.HtmlAttributes(id, classId);
            if (string.IsNullOrEmpty(attributes))
            {
                content.Append("  <table>\r\n");
            }
            else
            {
                content.AppendFormat("  <table {0}>\r\n", attributes.Trim());
            }
        }

        /// <summary>
        /// Appends the CSS found by GetCssText, already passed through PrepareCssText; when no
        /// source has text, nothing is written.
        /// </summary>
        protected static void HtmlTemplate(StringBuilder content, string defaultFileName, Guid reportID)
        {
            var css = ReportDescriptor.GetCssText(defaultFileName, reportID, true);
            if (!string.IsNullOrEmpty(css))
            {
                content.Append(css);
            }
        }

        protected static void HtmlUlEnd(StringBuilder content)
        {
            content.Append("    </ul>\r\n");
        }
        protected static void HtmlUlStart(StringBuilder content)
        {
            content.Append("    <ul>\r\n");
        }

        protected void WriteTitleSection(StringBuilder content)
        {
            // Prefers the built-in SVG in the high-contrast black palette and falls back to a
            // custom SVG of the same name.
            var svg = ImageResources.GetSvgRaw(SvgName, ImagePaletteType.HighContrastBlack);
            if(string.IsNullOrEmpty(svg))
                svg = ImageResources.GetCustomSvgRaw(SvgName, ImagePaletteType.HighContrastBlack);

            HtmlExportService.WriteTitleSection(this.Title, Properties.UIResources.mnuReport, svg, content);
        }

        /// <summary>
        /// Default produces a result without content, which makes Execute stop and return false.
        /// </summary>
        protected virtual ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            return new ReportResult(this, null, parameter);
        }
        /// <summary>
        /// Default has no data, so Execute stops before Generate for reports that do not override
        /// it.
        /// </summary>
        protected virtual object GetData(ReportParameterInfo parameter)
        {
            return null;
        }
        /// <summary>
        /// Same lookup as WriteTitleSection, returning the markup so template-based reports can
        /// embed it themselves.
        /// </summary>
        protected string GetSvgIcon()
        {
            var image = ImageResources.GetSvgRaw(SvgName, ImagePaletteType.HighContrastBlack);
            if (string.IsNullOrEmpty(image))
                image = ImageResources.GetCustomSvgRaw(SvgName, ImagePaletteType.HighContrastBlack);
            return image;
        }
        /// <summary>
        /// Conversion errors are logged at debug level and turned into an empty string, so callers
        /// still get a tag with an empty data URI.
        /// </summary>
        private static string GetImageToBase64(Image image)
        {
            try
            {
                return ImageUtils.ImageToBase64(image, ImageFormat.Png);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return string.Empty;
            }
        }

        private static Image GetLargeImage(Connection connection)
        {
            return ImageService.GetLargeImage(connection);
        }

        #endregion
    }
}
