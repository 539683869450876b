/*
 * Forwards host name resolution and online checks to PingService. The methods return a bool
 * result; the resolution call also gives back the address through an out parameter.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class PingManager
    {
        /// <summary>
        /// Follows the Try pattern: the bool return tells whether the host resolved, and ipAddress
        /// carries the address.
        /// </summary>
        internal static bool GetResolvedConnetionIPAddress(string host, out System.Net.IPAddress ipAddress)
        {
            return PingService.GetResolvedConnetionIPAddress(host, out ipAddress);
        }

        internal static bool IsOnline(IsOnlineParameter parameters)
        {
            return PingService.IsOnline(parameters);
        }

        internal static bool IsUrlOnline(string url)
        {
            return PingService.IsUrlOnline(url);
        }
    }
}
