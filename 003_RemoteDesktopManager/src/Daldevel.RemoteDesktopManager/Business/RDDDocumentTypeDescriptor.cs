using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class RDDDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public RDDDocumentTypeDescriptor()
        {
            this.Name = "RDD";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentRDD";
            this.SubType = "RDD";
        }
        #endregion
    }
}
