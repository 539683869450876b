using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeDefaultDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeDefaultDescriptor()
        {
            this.Name = "Contact";
            this.ConnectionType = ConnectionType.Contact;
        }
        #endregion
    }
}
