/*
 * Keeps the current user's most recently used connections on the hub for the parent vault. Each
 * call identifies the user through the parent's security provider and is skipped while the parent
 * is offline, in which case reads return an empty list. Hub API errors go to the parent when it
 * implements IHubApiExceptionHandler and are otherwise dropped, and a failed read returns an empty
 * list.
 */
using System;
using System.Collections.Generic;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubMRUSubDataSource : MRUSubDataSource
    {
        #region property
        public override bool IsRemote => true;
        #endregion

        #region methods

        public override void AddMRU(Connection connection)
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;
            // The user lookup and the repository parse both run outside the try, so their failures
            // reach the caller.
            var userId = Parent.Security.GetUser().UserAccount.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.AddRecentlyUsed(vaultId, repositoryId, userId, connection);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override void ClearMRUs()
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;
            var userId = Parent.Security.GetUser().UserAccount.ID;

            try
            {
                // Clears the user's list for the whole vault; no repository id is involved.
                DaldevelHubDataSourceManager.ClearRecentlyUsed(vaultId, userId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override List<MRUConnection> GetMRUs()
        {
            if (Parent.IsOffline) return new List<MRUConnection>();

            var vaultId = Parent.ID;
            var userId = Parent.Security.GetUser().UserAccount.ID;

            try
            {
                return DaldevelHubDataSourceManager.GetRecentlyUsed(vaultId, userId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return new List<MRUConnection>();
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
