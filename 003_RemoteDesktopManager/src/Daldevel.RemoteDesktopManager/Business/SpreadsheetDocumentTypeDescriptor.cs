using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SpreadsheetDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public SpreadsheetDocumentTypeDescriptor()
        {
            this.Name = "Spreadsheet";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentSpreadsheet";
            this.SubType = "Spreadsheet";
        }
        #endregion
    }
}
