using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeCompanyDescriptor : ContactTypeDescriptor
    {
        #region Constructors
        public ContactTypeCompanyDescriptor()
        {
            this.Name = "Company";
            this.ConnectionType = ConnectionType.Contact;
            this.SubType = "Company";
        }
        #endregion
    }
}
