using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Opens the maker's web pages in the browser, with the campaign that led there.
    /// </summary>
    public static class TrackingService
    {
        #region Properties
        public static string CampaignHelp => "help";

        public static string CampaignRDMS => "rdms";

        public static string CampaignRegistration => "registration";
        #endregion

        #region Methods
        public static void OpenUrl(string url)
        {
            Process.Start("xdg-open", url);
        }

        public static void OpenUrl(string url, string campaign)
        {
            var separator = url.Contains("?") ? "&" : "?";
            Process.Start("xdg-open", url + separator + "utm_source=rdmlinux&utm_campaign=" + Uri.EscapeDataString(campaign ?? string.Empty));
        }
        #endregion

        public static string CampaignCheckUpdate => "checkupdate";
    }
}
