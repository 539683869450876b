using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeFamillyDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeFamillyDescriptor()
        {
            this.Name = "Family";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Familly";
        }
        #endregion
    }
}
