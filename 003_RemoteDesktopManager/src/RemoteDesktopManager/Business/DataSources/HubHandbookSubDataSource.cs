/*
 * Reads and writes connection handbook pages and their version histories on the hub for the parent
 * vault. Each write resolves the page's connection to find its repository id, then sends the
 * vault, repository, connection and page ids to DaldevelHubDataSourceManager. History loading
 * builds on GetHandbookPages and then asks the hub for each page's histories in turn, with a wait
 * indicator shown. Hub API errors go to the parent when it implements IHubApiExceptionHandler;
 * after that, writes return normally and reads return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.DataSourcesManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubHandbookSubDataSource : HandbookSubDataSource
    {
        public override bool IsSupported => true;
        public override bool SearchSupported => false;

        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            var vaultId = Parent.ID;
            var connectionId = Guid.Parse(handbook.ConnectionID);
            // The handbook page carries only its connection id, so the connection is looked up to
            // learn which repository the page belongs to.
            var connection = GetConnectionFromID(connectionId);
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.CreateHandbookPage(vaultId, repositoryId, connectionId, handbook);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            var vaultId = Parent.ID;
            var connectionId = Guid.Parse(handbook.ConnectionID);
            var connection = GetConnectionFromID(connectionId);
            var repositoryId = Guid.Parse(connection.RepositoryID);

            // The page id is parsed before the try, so a malformed ID raises FormatException to
            // the caller instead of reaching HandleApiException.
            var pageId = Guid.Parse(handbook.ID);
            try
            {
                DaldevelHubDataSourceManager.DeleteHandbookPage(vaultId, repositoryId, connectionId, pageId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            var vaultId = Parent.ID;
            var connectionId = Guid.Parse(handbookPageHistory.ConnectionID);
            var connection = GetConnectionFromID(connectionId);
            var repositoryId = Guid.Parse(connection.RepositoryID);

            var pageId = Guid.Parse(handbookPageHistory.ConnectionHandbookPageID);
            int version = handbookPageHistory.Version;
            try
            {
                DaldevelHubDataSourceManager.DeleteHandbookPageHistory(vaultId, repositoryId, connectionId, pageId, version);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }      
        }

        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);

            // An empty repository id yields null with no hub call, and GetHandbookPagesHistory
            // relies on that null to stop before it fetches any histories.
            if (Guid.Empty.Equals(repositoryId))
            {
                return null;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetHandbookPages(vaultId, repositoryId, connection.ID).ToArray();
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            var vaultId = Parent.ID;
            // This is parsed before the wait indicator is shown, so a parse failure leaves no
            // indicator open.
            var repositoryId = Guid.Parse(connection.RepositoryID);

            // The indicator is shown just before the try, so the finally block hides it on every
            // path out, including the early null return and any exception.
            UIManager.ShowWaitProgress(MsgResources.Loading);
            try
            {
                // GetHandbookPages handles its own hub errors and returns null, and that null is
                // passed straight on.
                var pages = GetHandbookPages(connection);
                if (pages == null)
                {
                    return null;
                }

                List<ConnectionHandbookPageHistory> histories = new List<ConnectionHandbookPageHistory>();

                // There is one hub request per page, so a connection with three pages costs one
                // list call plus three history calls. An ApiException on any of them discards the
                // histories gathered so far and returns null.
                foreach(var page in pages)
                {
                    var pageHistories = DaldevelHubDataSourceManager.GetHandbookPageHistories(vaultId, repositoryId, connection.ID, Guid.Parse(page.ID));
                    histories.AddRange(pageHistories);
                }
                return histories.ToArray();
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage)
        {
            var vaultId = Parent.ID;
            var connectionId = Guid.Parse(handbookPage.ConnectionID);
            var connection = GetConnectionFromID(connectionId);
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.UpdateHandbookPage(vaultId, repositoryId, connectionId, handbookPage);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Resolves the connection through the engine held by EngineCurrencyManager, not through
        /// Parent.
        /// </summary>
        private Connection GetConnectionFromID(System.Guid connectionID)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID, null);
        }

        /// <summary>
        /// An error is forwarded only when the parent implements IHubApiExceptionHandler; otherwise
        /// it is swallowed and the caller sees only the method's fallback result.
        /// </summary>
        private void HandleApiException(ApiException e)
        {
            if (Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }

        #endregion
    }
}
