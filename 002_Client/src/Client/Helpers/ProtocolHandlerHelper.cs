using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Helpers
{
    /// <summary>
    /// Hands mailto: and skype: links to the programs the desktop has for them.
    /// </summary>
    public static class ProtocolHandlerHelper
    {
        #region Methods
        public static void MailTo(string email, string subject, string body)
        {
            if (string.IsNullOrEmpty(email))
            {
                return;
            }

            string url = "mailto:" + email
                + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty)
                + "&body=" + Uri.EscapeDataString(body ?? string.Empty);

            WebBrowserService.OpenBrowser(url);
        }

        public static void Skype(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            WebBrowserService.OpenBrowser("skype:" + Uri.EscapeDataString(name) + "?call");
        }
        #endregion
    }
}
