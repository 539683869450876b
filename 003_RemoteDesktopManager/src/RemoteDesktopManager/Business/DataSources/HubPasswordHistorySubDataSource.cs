/*
 * Reads and clears connection password history on the hub for the parent vault, using each
 * connection's own repository id. The repository id is parsed before any hub call, so a malformed
 * one throws to the caller. On a hub ApiException, the error goes to the parent's
 * IHubApiExceptionHandler if it has one. Reads then fall back to the base class's Get result.
 */
using System;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        #region property
        public override bool AllowClearHistory => true;
        public override bool ArePasswordAndEntryHistoriesLinked => true;
        public override bool IsRemote => true;
        #endregion

        #region methods
        public override void ClearPasswordHistory(Connection connection)
        {
            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                // Clearing uses the connection-history call, in line with
                // ArePasswordAndEntryHistoriesLinked returning true.
                DaldevelHubDataSourceManager.ClearConnectionHistory(vaultId, repositoryId, connection.ID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override PasswordHistory[] Get(Connection connection)
        {
            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                return DaldevelHubDataSourceManager.GetConnectionPasswordHistory(vaultId, repositoryId, connection.ID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                // On failure the base implementation supplies the result instead of null.
                return base.Get(connection);
            }
        }

        public override PasswordHistory[] GetForPasswordList(Connection connection, string passwordListItemId)
        {
            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                // The password list item id is passed through as a string, unparsed, together with
                // the connection's vault and repository ids.
                return DaldevelHubDataSourceManager.GetPasswordListPasswordHistory(vaultId, repositoryId, connection.ID, passwordListItemId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return base.Get(connection);
            }
        }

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
