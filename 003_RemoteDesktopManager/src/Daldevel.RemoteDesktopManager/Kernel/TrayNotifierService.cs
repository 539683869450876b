using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Hands the tray notifications on to the ITrayNotifierService that the client registers; without one they are not shown.
    /// </summary>
    public static class TrayNotifierService
    {
        #region Members
        private static ITrayNotifierService service;
        #endregion

        #region Methods
        public static void NotifyTrial()
        {
            service?.NotifyTrial();
        }

        public static void Register(ITrayNotifierService trayNotifierService)
        {
            service = trayNotifierService;
        }

        public static void ShowStatusToolTip(string title, string message, Image image)
        {
            service?.ShowStatusToolTip(title, message, image);
        }
        #endregion
    }
}
