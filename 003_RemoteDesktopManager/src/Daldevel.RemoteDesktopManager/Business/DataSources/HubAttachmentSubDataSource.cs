using System;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The attachments of the entries of a Hub data source, kept encrypted by the Hub.
    /// </summary>
    public class HubAttachmentSubDataSource : AttachmentSubDataSource
    {
        #region Properties
        public override bool IsSupported => true;
        #endregion

        #region Methods
        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (this.Parent.IsOffline)
            {
                return;
            }

            var connection = this.Parent.Engine.FindConnection(attachmentItem.ConnectionID, null);

            if (connection == null)
            {
                return;
            }

            try
            {
                DaldevelHubDataSourceManager.DeleteAttachment(this.Parent.ID, Guid.Parse(connection.RepositoryID), attachmentItem.ConnectionID, attachmentItem.ID);
            }
            catch (ApiException e)
            {
                this.HandleApiException(e);
            }
        }

        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (this.Parent.IsOffline)
            {
                return new SortableBindingList<AttachmentItem>();
            }

            try
            {
                return new SortableBindingList<AttachmentItem>(DaldevelHubDataSourceManager.GetAttachments(this.Parent.ID, Guid.Parse(connection.RepositoryID), connection.ID));
            }
            catch (ApiException e)
            {
                this.HandleApiException(e);
                return new SortableBindingList<AttachmentItem>();
            }
        }

        private void HandleApiException(ApiException e)
        {
            if (this.Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }
        #endregion
    }
}
