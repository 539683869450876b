using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PowerPointDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public PowerPointDocumentTypeDescriptor()
        {
            this.Name = "Power Point";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentPowerPoint";
            this.SubType = "PowerPoint";
        }
        #endregion
    }
}
