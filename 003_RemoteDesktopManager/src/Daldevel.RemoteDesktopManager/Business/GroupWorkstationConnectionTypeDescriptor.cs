using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class GroupWorkstationConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public GroupWorkstationConnectionTypeDescriptor()
        {
            this.Name = "Workstation";
            this.ConnectionType = ConnectionType.Group;
            this.SvgName = "GroupWorkstation";
        }
        #endregion
    }
}
