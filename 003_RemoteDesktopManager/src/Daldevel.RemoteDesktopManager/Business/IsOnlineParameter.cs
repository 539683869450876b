using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What PingManager.IsOnline checks: a host, a port, and how long to wait in milliseconds.
    /// </summary>
    [Serializable]
    public class IsOnlineParameter
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public int Timeout { get; set; } = 2000;
    }
}
