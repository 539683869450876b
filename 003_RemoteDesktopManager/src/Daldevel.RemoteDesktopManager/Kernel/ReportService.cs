using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The templates of the reports, and the style sheet that the user chose for a report
    /// (kept as Reports/{report ID}.css in the application folder).
    /// </summary>
    public static class ReportService
    {
        #region Constants
        public const string SQLPermissionReportTemplate = "Daldevel.RemoteDesktopManager.Resources.Reports.SQLPermissionReport.html";
        public const string UserActivityReportTemplate = "Daldevel.RemoteDesktopManager.Resources.Reports.UserActivityReport.html";
        public const string VPNEntryUsageReportTemplate = "Daldevel.RemoteDesktopManager.Resources.Reports.VPNEntryUsageReport.html";
        #endregion

        #region Properties
        /// <summary>
        /// Whether reports can be made: they read the entries and logs of an open data source.
        /// </summary>
        public static bool IsSupported => DataSourceService.DataSource != null;
        #endregion

        #region Methods
        /// <summary>
        /// Lets the user pick a report and runs it.
        /// </summary>
        public static void SelectReport()
        {
            Business.ReportDescriptor report = UIService.ShowSelectReport();
            report?.Execute();
        }

        public static string GetOptionReportCSS(Guid reportID)
        {
            var fileName = Path.Combine(FileService.ApplicationDirectory, "Reports", reportID.ToString("D") + ".css");
            return File.Exists(fileName) ? File.ReadAllText(fileName) : null;
        }

        public static string GetResourceContent(string resourceName)
        {
            return ManifestManager.GetText(resourceName);
        }
        #endregion
    }
}
