/*
 * Shows tray notifications through TrayNotifierService: a trial notice and a status tooltip with a
 * title, a message and an image.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TrayNotifierManager
    {
        internal static void NotifyTrial()
        {
            TrayNotifierService.NotifyTrial();
        }

        internal static void ShowStatusToolTip(string title, string message, Image image)
        {
            TrayNotifierService.ShowStatusToolTip(title, message, image);
        }
    }
}
