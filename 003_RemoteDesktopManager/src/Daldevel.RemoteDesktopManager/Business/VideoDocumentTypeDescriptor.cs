using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class VideoDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        #region Constructors
        public VideoDocumentTypeDescriptor()
        {
            this.Name = "Video";
            this.ConnectionType = ConnectionType.Document;
            this.SvgName = "DocumentVideo";
            this.SubType = "Video";
        }
        #endregion
    }
}
