using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ImageDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public ImageDocumentTypeDescriptor()
        {
            this.Name = "Image";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentImage";
            this.SubType = "Image";
        }
        #endregion
    }
}
