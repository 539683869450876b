using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TextRtfDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public TextRtfDocumentTypeDescriptor()
        {
            this.Name = "Text Rtf";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentTextRtf";
            this.SubType = "TextRtf";
        }
        #endregion
    }
}
