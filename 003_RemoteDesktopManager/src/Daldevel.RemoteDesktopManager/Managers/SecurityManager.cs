using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Security;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SecurityManager
    {
        #region Properties
        public static bool AllowSendKeyPassword => SecurityService.AllowSendKeyPassword;

        public static CustomSecurity CustomSecurity => SecurityService.CustomSecurity;

        public static bool IsAdministrator => SecurityService.IsAdministrator;

        public static Timer TimeBasedAccessTimer => SecurityService.TimeBasedAccessTimer;

        public static string UserInfoIDValue => SecurityService.UserInfoIDValue;
        #endregion

        #region Methods
        public static CanSaveResult CanAddInGroup(string group)
        {
            return SecurityService.CanAddInGroup(group);
        }

        public static CanSaveResult CanEdit(Connection connection)
        {
            return SecurityService.CanEdit(connection);
        }

        public static SecurityInfo GetOfflineSecurityInfo()
        {
            return SecurityService.GetOfflineSecurityInfo();
        }

        public static void SetOfflineSecurityInfo(SecurityInfo securityInfo)
        {
            SecurityService.SetOfflineSecurityInfo(securityInfo);
        }

        public static bool VerifyUserTimeBasedAccess(UserEntity user)
        {
            return SecurityService.VerifyUserTimeBasedAccess(user);
        }
        #endregion
    }
}
