using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RichTextEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public RichTextEditorDocumentTypeDescriptor()
        {
            this.Name = "Rich Text Editor";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentRichTextEditor";
            this.SubType = "RichTextEditor";
        }
        #endregion
    }
}
