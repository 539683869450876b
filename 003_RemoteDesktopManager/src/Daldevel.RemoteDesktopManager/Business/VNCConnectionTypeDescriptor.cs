using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VNC sessions.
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
    }
}
