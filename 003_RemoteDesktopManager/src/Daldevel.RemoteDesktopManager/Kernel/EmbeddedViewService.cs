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
        /// How many sessions are open (OpenedConnectionService.OpenedConnections).
        /// </summary>
        public static int ConnectionCount => OpenedConnectionService.OpenedConnections.Count;
        #endregion

        #region Methods
        public static void OpenReportViewer(ReportDescriptor descriptor, ReportResult reportResult, Image image)
        {
            Managers.EmbeddedViewManager.OpenReportViewer(descriptor, reportResult);
        }
        #endregion
    }
}
