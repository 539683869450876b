using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class HtmlEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public HtmlEditorDocumentTypeDescriptor()
        {
            this.Name = "Html Editor";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentHtmlEditor";
            this.SubType = "HtmlEditor";
        }
        #endregion
    }
}
