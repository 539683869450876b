using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A port forwarded through an SSH tunnel.
    /// </summary>
    [Serializable]
    public class PortForward
    {
        #region Constructors
        public PortForward()
        {
        }

        public PortForward(string source, int sourcePort, string destination, int destinationPort, PortForwardMode mode, string name)
        {
            this.Source = source;
            this.SourcePort = sourcePort;
            this.Destination = destination;
            this.DestinationPort = destinationPort;
            this.Mode = mode;
            this.Name = name;
        }
        #endregion

        #region Properties
        public string Destination { get; set; }

        public int DestinationPort { get; set; }

        public PortForwardMode Mode { get; set; }

        public string Name { get; set; }

        public string Source { get; set; }

        public int SourcePort { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The forward as ssh writes it (-L/-R source:port:destination:port, -D source:port); empty when no port is set.
        /// </summary>
        public override string ToString()
        {
            if (this.SourcePort <= 0)
            {
                return string.Empty;
            }

            string source = string.IsNullOrEmpty(this.Source) ? this.SourcePort.ToString() : this.Source + ":" + this.SourcePort;

            switch (this.Mode)
            {
                case PortForwardMode.Dynamic:
                    return "-D " + source;
                case PortForwardMode.Remote:
                    return "-R " + source + ":" + this.Destination + ":" + this.DestinationPort;
                default:
                    return "-L " + source + ":" + this.Destination + ":" + this.DestinationPort;
            }
        }
        #endregion
    }
}
