/*
 * Supplies security support for a hub data source. Fixed flags declare which security features
 * apply; security groups are off, and group queries return empty arrays. User, user list, vault
 * and transfer calls go to DaldevelHubDataSourceManager with the parent's ID after the parent's
 * login or offline state is checked. A hub API error is forwarded to the parent if it implements
 * IHubApiExceptionHandler, and the call then returns null or nothing. GetWebUIUrl builds
 * administration page addresses from the hub host.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Hub = global::Daldevel.Hub;



    public class HubSecuritySubDataSource : SecuritySubDataSource
    {
        public override bool IsConnectionUserOverrideSupported => true;
        public override bool IsCustomRoleSupported => true;
        public override bool IsPrivateVaultDatabaseSupported => true;
        public override bool IsPrivateVaultSupported => true;
        public override bool IsRepositoryAccessServerSide => true;
        public override bool IsRepositorySupported => true;
        public override bool IsRepositorySwitchSupported => true;
        public override bool IsSecurityGroupSupported => false;
        public override bool IsSupported => true;
        public override bool IsTransferRepositoryRemote => true;
        public override bool IsTransferRepositorySupported => true;
        public override bool IsUserSupported => true;
        public override bool IsLicensesSupported => true;

        public override string GetConnectionOverrides()
        {
            // Overrides from the parent's ConnectionOverride sub data source are serialized,
            // encrypted, into one string.
            return ConnectionOverrideSaver.ToStringEncrypted(Parent.ConnectionOverride.GetConnectionOverrides().ToList());
        }

        public override string GetConnectionOverridesHash()
        {
            return Parent.ConnectionOverride.GetConnectionOverridesHash();
        }

        public override GroupInfoEntity[] GetGroupInfos()
        {
            return new GroupInfoEntity[0];
        }

        public override GroupInfoEntity[] GetGroupInfos(Guid userInfoId)
        {
            return new GroupInfoEntity[0];
        }

        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            // When not logged in, vaults come from the offline store instead of the hub.
            if (!Parent.IsLogged)
            {
                return OfflineManager.GetOfflineRepositories();
            }

            try
            {
                return DaldevelHubDataSourceManager.GetActiveSharedVaults(Parent.ID);
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
                return null;
            }
        }

        public override UserEntity GetUser()
        {
            // When offline, null is returned without trying to log in. Otherwise a parent that
            // isn't ready logs in first.
            if (Parent.IsOffline)
            {
                return null;
            }

            if (!Parent.IsReady)
            {
                Parent.Login();
            }

            try
            {
                return DaldevelHubDataSourceManager.GetCurrentUser(Parent.ID);
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
                return null;
            }
        }

        public override Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            return new Guid[0];
        }

        public override Guid[] GetUserGroupInfos()
        {
            return new Guid[0];
        }

        public override UserEntity[] GetUsers()
        {
            // Unlike GetUser, no login is attempted here: a parent that isn't logged in gives
            // null.
            if (!Parent.IsLogged)
            {
                return null;
            }

            try
            {
                return DaldevelHubDataSourceManager.GetUsers(Parent.ID).ToArray();
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
                return null;
            }
        }

        public override void TransferConnectionsRemotely(Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
        {
            // When offline, the transfer is skipped without any error.
            if (Parent.IsOffline)
            {
                return;
            }

            try
            {
                DaldevelHubDataSourceManager.TransferConnectionsRemotely(Parent.ID, connectionsToTransfer, sourceRepositoryID, destinationRepositoryID);
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
            }
        }

        protected override string GetWebUIUrl(SecurityManagementOpenMode mode)
        {
            // A parent that isn't a HubConnectionDataSource has no hub host, so the result is
            // null.
            var hubConnectionDataSource = this.Parent as HubConnectionDataSource;
            if (hubConnectionDataSource == null)
            {
                return null;
            }

            // A slash is added only if the host lacks one. For example, host h with mode Users
            // gives h/administration/users. Modes not listed give null.
            var url = hubConnectionDataSource.HubHost;
            url += hubConnectionDataSource.HubHost.EndsWith("/") ? "" : "/";
            url += "administration/";
            switch (mode)
            {
                case SecurityManagementOpenMode.Vaults:
                    return url + "vaults";
                case SecurityManagementOpenMode.Users:
                    return url + "users";
                case SecurityManagementOpenMode.Groups:
                    return url + "groups";
                case SecurityManagementOpenMode.License:
                    return url + "licenses";
            }

            return null;
        }

        private void HandleApiException(Hub.Clients.ApiException e)
        {
            // Parents that don't implement the handler interface drop the error.
            if (this.Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }
    }
}
