using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeSupplierDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeSupplierDescriptor()
        {
            this.Name = "Supplier";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Supplier";
        }
        #endregion
    }
}
