using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The proxy tunnel settings of an entry: the proxy it goes through and the local port it listens on.
    /// </summary>
    [Serializable]
    public class ProxyTunnelConnection
    {
        public string Host { get; set; }

        public int LocalPort { get; set; }

        public string Password { get; set; }

        public string Username { get; set; }
    }
}
