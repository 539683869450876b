using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TextEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public TextEditorDocumentTypeDescriptor()
        {
            this.Name = "Text Editor";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentTextEditor";
            this.SubType = "TextEditor";
        }
        #endregion
    }
}
