using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ReportManager
    {
        #region Properties
        public static bool IsSupported => ReportService.IsSupported;
        #endregion

        #region Methods
        public static void SelectReport() => ReportService.SelectReport();
        #endregion
    }
}
