using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A port forwarded through an SSH tunnel.
    /// </summary>
    [Serializable]
    public class PortForward
    {
        public int SourcePort { get; set; }
    }
}
