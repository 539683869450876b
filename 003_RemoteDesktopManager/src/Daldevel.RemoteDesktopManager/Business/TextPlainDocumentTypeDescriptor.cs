using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class TextPlainDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public TextPlainDocumentTypeDescriptor()
        {
            this.Name = "Text Plain";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentTextPlain";
            this.SubType = "TextPlain";
        }
        #endregion
    }
}
