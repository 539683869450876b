using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class VisioDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public VisioDocumentTypeDescriptor()
        {
            this.Name = "Visio";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentVisio";
            this.SubType = "Visio";
        }
        #endregion
    }
}
