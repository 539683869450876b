using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class CertificateDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public CertificateDocumentTypeDescriptor()
        {
            this.Name = "Certificate";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentCertificate";
            this.DocumentType = DocumentConnectionType.Certificate;
        }
        #endregion
    }
}
