using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeCustomerDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeCustomerDescriptor()
        {
            this.Name = "Customer";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Customer";
        }
        #endregion
    }
}
