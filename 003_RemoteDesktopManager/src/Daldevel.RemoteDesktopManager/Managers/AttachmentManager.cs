using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AttachmentManager
    {
        #region Methods
        public static byte[] ExportToBytesEmbeddedAttachment(ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType = PrivateAttachmentType.None, bool officeCacheSync = false)
        {
            return AttachmentService.ExportToBytesEmbeddedAttachment(engine, connectionID, privateSubType, officeCacheSync);
        }
        #endregion
    }
}
