/*
 * Keeps per-user connection overrides on the hub for the parent vault, and falls back to the base
 * implementation while the parent is offline or when a read fails. Add and remove send one
 * override against the current data source's repository, while a read fetches the vault's whole
 * list. The private cacheID is the marker that GetConnectionOverridesHash returns. A successful
 * read or removal replaces it with a fresh Guid, and a successful add resets it to Guid.Empty. Hub
 * API errors go to the parent if it implements IHubApiExceptionHandler; otherwise they are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubConnectionOverrideSubDataSource : ConnectionOverrideSubDataSource
    {
        /// <summary>
        /// The change marker changes only after a hub call succeeds, never after a failure or while
        /// offline.
        /// </summary>
        Guid cacheID = Guid.Empty; 

        public override bool AreSavedIndividually => true;
        public override bool IsImportSupported => false;

        public override void AddConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;
            // Guid.Parse runs outside the try, so a missing or malformed RepositoryID throws to
            // the caller instead of going to HandleApiException.
            var repositoryId = Guid.Parse(DataSourceManager.GetCurrentDataSource().RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.AddUserConnectionOverride(vaultId, repositoryId, connectionOverride);
                SetCacheValue(Guid.Empty);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

       

        public override List<BaseConnectionOverride> GetConnectionOverrides()
        {
            if (Parent.IsOffline) return base.GetConnectionOverrides();

            var vaultId = Parent.ID;

            try
            {
                var res = DaldevelHubDataSourceManager.GetUserConnectionOverrides(vaultId).ToList();
                // Each successful fetch makes a new Guid, so two successive hashes never match,
                // even when the list itself is unchanged.
                SetCacheValue(Guid.NewGuid());
                return res;
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return base.GetConnectionOverrides();
            }
        }
        public override string GetConnectionOverridesHash()
        {
            return this.cacheID.ToString();
        }

        public override void RemoveConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(DataSourceManager.GetCurrentDataSource().RepositoryID);

            try
            {
                DaldevelHubDataSourceManager.DeleteUserConnectionOverride(vaultId, repositoryId, connectionOverride.ConnectionID);
                SetCacheValue(Guid.NewGuid());
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        private void HandleApiException(ApiException e)
        {
            if (Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }
        #region private methods
        private void SetCacheValue(Guid value)
        {
            cacheID = value;
        }
        #endregion

    }
}
