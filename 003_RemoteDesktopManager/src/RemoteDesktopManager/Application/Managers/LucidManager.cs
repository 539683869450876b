/*
 * Keeps per-user refresh tokens and a device key for Lucid login, forwarding to LucidService. The
 * tokens are keyed by username: AddRefreshToken stores, GetRefreshToken reads and
 * RemoveRefreshToken deletes, so the same username string must be used across these calls.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class LucidManager
    {
        internal static void AddRefreshToken(string username, string refreshToken)
        {
            LucidService.AddRefreshToken(username, refreshToken);
        }

        /// <summary>
        /// Two ways to get the device key: GetDeviceKey and GetOrSetDeviceKey, which the service
        /// handles separately.
        /// </summary>
        internal static LucidDeviceKey GetDeviceKey()
        {
            return LucidService.GetDeviceKey();
        }

        internal static LucidDeviceKey GetOrSetDeviceKey()
        {
            return LucidService.GetOrSetDeviceKey();
        }

        internal static string GetRefreshToken(string username)
        {
            return LucidService.GetRefreshToken(username);
        }

        internal static void RemoveRefreshToken(string username)
        {
            LucidService.RemoveRefreshToken(username);
        }
    }
}
