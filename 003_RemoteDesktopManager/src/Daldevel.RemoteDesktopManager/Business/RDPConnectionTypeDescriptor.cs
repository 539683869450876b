using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Remote Desktop (RDP) sessions: host and credentials in the entry itself.
    /// </summary>
    [Serializable]
    public class RDPConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public RDPConnectionTypeDescriptor()
            : base("Remote Desktop (RDP)", ConnectionType.RDPConfigured, "RDP")
        {
            this.SupportCredentials = true;
            this.SupportEmbedded = true;
        }
    }
}
