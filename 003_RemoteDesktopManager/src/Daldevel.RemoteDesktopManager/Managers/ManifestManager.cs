using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads the text resources of the program: the style sheets and templates of the reports, or else a resource embedded in the assembly.
    /// </summary>
    public static class ManifestManager
    {
        #region Fields
        private static readonly Dictionary<string, Func<string>> texts = new Dictionary<string, Func<string>>
        {
            { "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css", () => ReportResources.ExportHtmlStyle },
            { "Daldevel.RemoteDesktopManager.Resources.CSS.black.ExportHtmlStyleBlack.css", () => ReportResources.ExportHtmlStyleBlack },
            { "Daldevel.RemoteDesktopManager.Resources.Reports.SQLPermissionReport.html", () => ReportResources.SQLPermissionReport },
            { "Daldevel.RemoteDesktopManager.Resources.Reports.UserActivityReport.html", () => ReportResources.UserActivityReport },
            { "Daldevel.RemoteDesktopManager.Resources.Reports.VPNEntryUsageReport.html", () => ReportResources.VPNEntryUsageReport },
        };
        #endregion

        #region Methods
        public static string GetText(string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
            {
                return null;
            }

            if (texts.TryGetValue(resourceName, out var text))
            {
                return text();
            }

            using (var stream = typeof(ManifestManager).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static string PrepareCssText(string css)
        {
            return "<style type=\"text/css\">\r\n" + css + "\r\n</style>\r\n";
        }
        #endregion
    }
}
