/*
 * Provides the base attachment storage for a data source. Every operation here is a virtual no-op,
 * returns null or returns an empty list, and all Is...Supported flags report false, so subclasses
 * override only what their store backs. The one concrete flow is SaveAttachment with a path: it
 * reads the file's bytes, reports their length and hands them to the overridable byte-array
 * overload. The encryption helpers share one fixed key and use each attachment's own ID as the
 * salt.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.IO;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class AttachmentSubDataSource : SubDataSource
    {
        /// <summary>
        /// Callers can check these flags before using the matching operations; the base class
        /// reports none as available.
        /// </summary>
        public virtual bool IsAttachmentHistorySupported => false;
        public virtual bool IsPrivateAttachmentSupported => false;
        public virtual bool IsSupported => false;
        public virtual bool IsUpdateSupported => false;

        public virtual void DeleteAllAttachmentHistory(Guid connectionID, Guid attachmentID)
        {
        }

        public virtual void DeleteAttachment(AttachmentItem attachmentItem)
        {
        }

        public virtual void DeleteAttachmentHistory(int historyID)
        {
        }

        public virtual void DeleteAttachments(Connection connection, object transaction)
        {
        }

        public virtual void DoAfterSessionResurrected(Guid[] toArray)
        {
        }

        /// <summary>
        /// Both history overloads return null, while GetAttachments and the other list getters
        /// return an empty list, so callers must handle both shapes.
        /// </summary>
        public virtual SortableBindingList<AttachmentItem> GetAttachmentHistory(Connection connection, string attachmentId)
        {
            return null;
        }

        public virtual SortableBindingList<AttachmentHistoryEntity> GetAttachmentHistory(Guid connectionID, Guid attachmentID)
        {
            return null;
        }

        public virtual SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            return new SortableBindingList<AttachmentItem>();
        }

        public virtual SortableBindingList<AttachmentHistoryEntity> GetAttachmentsHistoryDeleted(Guid connectionID)
        {
            return new SortableBindingList<AttachmentHistoryEntity>(); 
        }

        public virtual byte[] GetDeletedDocument(AttachmentItem attachmentItem)
        {
            return null;
        }

        public virtual byte[] GetDocument(AttachmentItem attachmentItem, bool officeCacheSync = false)
        {
            return null;
        }

        public virtual byte[] GetDocument(int? attachmentHistoryID)
        {
            return null;
        }

        public virtual AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool officeCacheSync = false)
        {
            return null;
        }

        public virtual AttachmentItem GetLastPrivateAttachment(Connection connection, string privateSubType)
        {
            return null;
        }

        public virtual SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            return new SortableBindingList<AttachmentItem>();
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem)
        {
        }

        /// <summary>
        /// This overload is non-virtual, so subclasses change how attachments are stored only
        /// through the byte-array overload it calls.
        /// </summary>
        public void SaveAttachment(AttachmentItem attachmentItem, string attachmentPath, out long size)
        {
            size = 0;
            byte[] data = new byte[0];

            // A missing file is not an error: data stays an empty array, so size reports 0 and an
            // empty payload is still saved.
            if (File.Exists(attachmentPath))
            {
                data = FileUtils.ReadAllBytes(attachmentPath);
            }

            size = data.Length;

            // The full path is passed as the fileName argument of the byte-array overload.
            SaveAttachment(attachmentItem, attachmentPath, data);
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem, string fileName, byte[] data)
        {
        }

        public virtual void UpdateAttachment(AttachmentItem attachmentItem, string filename, byte[] nullableBytes, string attachmentPath)
        {
        }

        protected virtual byte[] DecryptAttachment(AttachmentItem attachmentItem, byte[] bytes)
        {
            try
            {
                // The salt is the attachment ID in upper case, so encryption and decryption must
                // see the same ID text; changing the casing here would leave stored data
                // unreadable.
                return UnsafeEncryptionManager.DecryptWithSalt(bytes, Key(), attachmentItem.ID.ToString().ToUpper());
            }
            catch (CryptographicException ex)
            {
                LogManager.LogDebug(ex);
                return bytes;
            }
        }

        protected virtual byte[] EncryptAttachment(AttachmentItem attachmentItem, byte[] bytes)
        {
            return UnsafeEncryptionManager.EncryptWithSalt(bytes, Key(), attachmentItem.ID.ToString().ToUpper());
        }

        /// <summary>
        /// Every attachment uses this same key; only the ID-based salt differs between items.
        /// </summary>
        private static string Key()
        {
            return "<ATTACHMENT_ENCRYPTION_KEY>";
        }
    }
}
