using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class GroupDeviceConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public GroupDeviceConnectionTypeDescriptor()
        {
            this.Name = "Device";
            this.ConnectionType = ConnectionType.Group;
            this.SvgName = "GroupDevice";
        }
        #endregion
    }
}
