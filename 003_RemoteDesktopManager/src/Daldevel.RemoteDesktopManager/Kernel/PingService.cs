using System;
using System.Net;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Whether a host answers on a port, or a web address answers.
    /// </summary>
    public static class PingService
    {
        #region Methods
        /// <summary>
        /// The IPv4 address (else the first address) that the host name resolves to; false when it does not resolve.
        /// </summary>
        public static bool GetResolvedConnetionIPAddress(string host, out System.Net.IPAddress ipAddress)
        {
            ipAddress = null;
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            try
            {
                System.Net.IPAddress[] addresses = System.Net.Dns.GetHostAddresses(host);
                ipAddress = System.Array.Find(addresses, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? (addresses.Length > 0 ? addresses[0] : null);
            }
            catch (System.Net.Sockets.SocketException)
            {
                ipAddress = null;
            }

            return ipAddress != null;
        }

        public static bool IsOnline(IsOnlineParameter parameters)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.BeginConnect(parameters.Host, parameters.Port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(parameters.Timeout))
                    {
                        return false;
                    }

                    client.EndConnect(connect);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static bool IsUrlOnline(string url)
        {
            try
            {
                var request = WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = 5000;
                ProxyService.ApplyProxy(request);
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException exception)
            {
                return exception.Response != null;
            }
            catch (UriFormatException)
            {
                return false;
            }
        }
        #endregion
    }
}
