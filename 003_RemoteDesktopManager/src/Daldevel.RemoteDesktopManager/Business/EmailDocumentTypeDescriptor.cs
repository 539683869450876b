using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class EmailDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public EmailDocumentTypeDescriptor()
        {
            this.Name = "Email";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentEmail";
            this.SubType = "Email";
        }
        #endregion
    }
}
