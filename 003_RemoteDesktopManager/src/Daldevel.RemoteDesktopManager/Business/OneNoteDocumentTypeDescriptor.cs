using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class OneNoteDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public OneNoteDocumentTypeDescriptor()
        {
            this.Name = "One Note";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentOneNote";
            this.SubType = "OneNote";
        }
        #endregion
    }
}
