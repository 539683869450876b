using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class HtmlDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public HtmlDocumentTypeDescriptor()
        {
            this.Name = "Html";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentHtml";
            this.DocumentType = DocumentConnectionType.HTML;
        }
        #endregion
    }
}
