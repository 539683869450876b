/*
 * Supplies security for the private vault. The current user is fetched from the hub with the
 * parent's ID and marked as administrator before it is returned. API errors are passed to the
 * parent when it implements IHubApiExceptionHandler, and null is returned.
 */
using appCode.UserSecurity;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Hub = global::Daldevel.Hub;

    public class HubPrivateSecuritySubDataSource : HubSecuritySubDataSource
    {
        public override UserEntity GetUser()
        {
            try
            {
                var user = DaldevelHubDataSourceManager.GetCurrentUser(Parent.ID);
                user.UserSecurity.IsAdministrator = true;
                return user;
            }
            catch (Hub.Clients.ApiException ex)
            {
                HandleApiException(ex);
                return null;
            }
        }

        private void HandleApiException(Hub.Clients.ApiException e)
        {
            if (this.Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }
    }
}
