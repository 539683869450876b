/*
 * Passes a WebRequest to ProxyService so its proxy settings can be applied.
 */
using System.Net;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ProxyManager
    {
        internal static void ApplyProxy(WebRequest request)
        {
            ProxyService.ApplyProxy(request);
        }
    }
}
