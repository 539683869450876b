using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class WordDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public WordDocumentTypeDescriptor()
        {
            this.Name = "Word";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentWord";
            this.SubType = "Word";
        }
        #endregion
    }
}
