using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PDFDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public PDFDocumentTypeDescriptor()
        {
            this.Name = "PDF";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentPDF";
            this.SubType = "PDF";
        }
        #endregion
    }
}
