using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Opens the views that the client embeds in its tabs: the client handles the requests it is sent.
    /// </summary>
    public static class EmbeddedViewService
    {
        #region Properties
        /// <summary>
        /// How many sessions are open in the program's tabs; the client keeps it up to date.
        /// </summary>
        public static int ConnectionCount { get; set; }
        #endregion

        #region Events
        public static event Action<ReportDescriptor, ReportResult, Image> ReportViewerRequested;
        #endregion

        #region Methods
        public static void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Image image)
        {
            ReportViewerRequested?.Invoke(descriptor, reportResult, image);
        }
        #endregion
    }
}
