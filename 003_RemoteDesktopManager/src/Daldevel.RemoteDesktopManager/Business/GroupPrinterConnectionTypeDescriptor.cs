using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class GroupPrinterConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public GroupPrinterConnectionTypeDescriptor()
        {
            this.Name = "Printer";
            this.ConnectionType = ConnectionType.Group;
            this.SvgName = "GroupPrinter";
        }
        #endregion
    }
}
