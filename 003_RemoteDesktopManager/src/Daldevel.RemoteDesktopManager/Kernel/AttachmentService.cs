namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The attachments of the entries, read through the attachment part of their data source.
    /// </summary>
    public static class AttachmentService
    {
        #region Methods
        public static byte[] ExportToBytesEmbeddedAttachment(Managers.ConnectionEngine engine, string connectionID, PrivateAttachmentType privateSubType = PrivateAttachmentType.None, bool officeCacheSync = false)
        {
            var attachments = engine?.DataSource?.Attachment;
            var item = attachments?.GetEmbeddedAttachment(connectionID, privateSubType, officeCacheSync);
            return item == null ? null : attachments.GetDocument(item, officeCacheSync);
        }
        #endregion
    }
}
