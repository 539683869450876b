using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Opens the views that the client embeds in its tabs (EmbeddedViewManager).
    /// </summary>
    public static class EmbeddedViewService
    {
        #region Properties
        /// <summary>
        /// How many sessions are open in the program's tabs; the client keeps it up to date.
        /// </summary>
        public static int ConnectionCount { get; set; }
        #endregion

        #region Methods
        public static void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Image image)
        {
            Managers.EmbeddedViewManager.OpenReportViewer(descriptor, reportResult);
        }
        #endregion
    }
}
