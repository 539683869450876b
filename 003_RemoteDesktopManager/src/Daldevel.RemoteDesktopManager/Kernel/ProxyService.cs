using System.Net;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The proxy that web requests go through: the system's.
    /// </summary>
    public static class ProxyService
    {
        #region Methods
        public static void ApplyProxy(WebRequest request)
        {
            request.Proxy = WebRequest.GetSystemWebProxy();
            request.Proxy.Credentials = CredentialCache.DefaultCredentials;
        }
        #endregion
    }
}
