using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DefaultDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public DefaultDocumentTypeDescriptor()
        {
            this.Name = "Default";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentDefault";
        }
        #endregion
    }
}
