using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class GroupServerConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public GroupServerConnectionTypeDescriptor()
        {
            this.Name = "Server";
            this.ConnectionType = ConnectionType.Group;
            this.SvgName = "GroupServer";
        }
        #endregion
    }
}
