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
