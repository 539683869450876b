using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeSupportDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeSupportDescriptor()
        {
            this.Name = "Support";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Support";
        }
        #endregion
    }
}
