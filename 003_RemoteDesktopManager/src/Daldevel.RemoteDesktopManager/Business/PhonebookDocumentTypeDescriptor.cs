using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PhonebookDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public PhonebookDocumentTypeDescriptor()
        {
            this.Name = "Phonebook";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentPhonebook";
            this.DocumentType = DocumentConnectionType.Phonebook;
        }
        #endregion
    }
}
