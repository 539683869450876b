using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class NativeTelnetConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public NativeTelnetConnectionTypeDescriptor()
        {
            this.Name = "Telnet";
            this.ConnectionType = ConnectionType.Telnet;
            this.SvgName = "NativeTelnet";
            this.SupportEmbedded = true;
        }
        #endregion
    }
}
