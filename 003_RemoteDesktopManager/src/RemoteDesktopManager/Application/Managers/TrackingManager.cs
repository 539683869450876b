using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TrackingManager
    {
        internal static string CampaignRegistration => TrackingService.CampaignRegistration;
        internal static string CampaignRDMS => TrackingService.CampaignRDMS;

        internal static void OpenUrl(string url, string campaign)
        {
            TrackingService.OpenUrl(url, campaign);
        }
    }
}
