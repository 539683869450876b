/*
 * Declares tray notifications: a trial notice and a status tooltip with title, message and image.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using Daldevel.Drawing;

    public interface ITrayNotifierService : IService
    {
        void NotifyTrial();

        void ShowStatusToolTip(string title, string message, Image image);
    }
}
