using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ExcelDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public ExcelDocumentTypeDescriptor()
        {
            this.Name = "Excel";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentExcel";
            this.SubType = "Excel";
        }
        #endregion
    }
}
