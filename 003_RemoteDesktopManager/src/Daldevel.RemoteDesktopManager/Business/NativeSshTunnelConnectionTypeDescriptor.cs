using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class NativeSshTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public NativeSshTunnelConnectionTypeDescriptor()
        {
            this.Name = "SSH Tunnel";
            this.ConnectionType = ConnectionType.NativeSshTunnel;
            this.SvgName = "NativeSshTunnel";
            this.SupportEmbedded = true;
        }
        #endregion
    }
}
