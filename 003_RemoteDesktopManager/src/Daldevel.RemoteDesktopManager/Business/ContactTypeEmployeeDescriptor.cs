using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeEmployeeDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeEmployeeDescriptor()
        {
            this.Name = "Employee";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Employee";
        }
        #endregion
    }
}
