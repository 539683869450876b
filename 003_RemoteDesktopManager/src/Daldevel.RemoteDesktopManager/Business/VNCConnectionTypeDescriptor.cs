using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VNC sessions: host and port in the entry's VNC settings.
    /// </summary>
    [Serializable]
    public class VNCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public VNCConnectionTypeDescriptor()
            : base("VNC", ConnectionType.VNC, "VNC")
        {
            this.SupportCredentials = true;
            this.SupportEmbedded = true;
        }

        public override string GetHost(Connection connection)
        {
            return connection?.VNC.Host;
        }
    }
}
