/*
 * Opens URLs through TrackingService, with or without a campaign tag, and exposes the campaign
 * names used for update checks, help, registration and RDMS.
 */
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TrackingManager
    {
        internal static string CampaignCheckUpdate => TrackingService.CampaignCheckUpdate;
        internal static string CampaignHelp => TrackingService.CampaignHelp;
        internal static string CampaignRegistration => TrackingService.CampaignRegistration;
        internal static string CampaignRDMS => TrackingService.CampaignRDMS;

        /// <summary>
        /// The single-argument overload goes to the service without a campaign; pass one of the
        /// Campaign properties to the other overload to tag the link.
        /// </summary>
        internal static void OpenUrl(string url) => TrackingService.OpenUrl(url);

        internal static void OpenUrl(string url, string campaign)
        {
            TrackingService.OpenUrl(url, campaign);
        }
    }
}
