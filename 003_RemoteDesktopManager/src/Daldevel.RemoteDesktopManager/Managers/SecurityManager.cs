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

        public static string[] CurrentRoles => SecurityService.CurrentRoles;

        public static string CurrentWindowsUserName => SecurityService.CurrentWindowsUserName;

        public static bool IsAdministrator => SecurityService.IsAdministrator;

        public static Timer TimeBasedAccessTimer => SecurityService.TimeBasedAccessTimer;

        public static string UserInfoIDValue => SecurityService.UserInfoIDValue;
        #endregion

        #region Methods
        public static CanSaveResult CanAddInGroup(string group)
        {
            return SecurityService.CanAddInGroup(group);
        }

        public static CanSaveResult CanEditInGroup(string group)
        {
            return SecurityService.CanEditInGroup(group);
        }

        public static CanSaveResult CanEdit(Connection connection)
        {
            return SecurityService.CanEdit(connection);
        }

        public static SecurityInfo GetOfflineSecurityInfo()
        {
            return SecurityService.GetOfflineSecurityInfo();
        }

        public static bool LoadOfflineSecurity(BaseConnectionDataSource dataSource)
        {
            return OfflineManager.LoadSecurity(dataSource);
        }

        public static void ApplyDataSourceSettings(ConnectionEngine engine)
        {
            SecurityService.ApplyDataSourceSettings(engine);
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

        public static bool CanMove => SecurityService.CanMove;

        public static bool AllowAdd => SecurityService.AllowAdd;

        public static ISecurityManager DefaultManager => SecurityService.DefaultManager;

        public static bool CanExport => SecurityService.CanExport;

        public static bool CanViewInformations => SecurityService.CanViewInformations;

        public static string ConnectionUnsafePassword => SecurityService.ConnectionUnsafePassword;

        public static System.Guid UserInfoID => SecurityService.UserInfoID;

        public static bool AllowRevealPassword(Connection connection)
        {
            return SecurityService.AllowRevealPassword(connection);
        }

        public static CanSaveResult CanDelete(Connection connection)
        {
            return SecurityService.CanDelete(connection);
        }

        public static bool CanViewPassword(Connection connection)
        {
            return SecurityService.CanViewPassword(connection);
        }

        public static bool EnableAdd(Connection connection)
        {
            return SecurityService.EnableAdd(connection);
        }

        public static bool CanImport => SecurityService.CanImport;

        public static bool EnableAdd(Connection connection, bool isRootSelected) => SecurityService.EnableAdd(connection, isRootSelected);

        public static bool EnableDelete(Connection connection) => SecurityService.EnableDelete(connection);

        public static bool EnableEdit(Connection connection)
        {
            return SecurityService.EnableEdit(connection);
        }

        public static bool HasSecurityManagement()
        {
            return SecurityService.HasSecurityManagement();
        }

        public static string CurrentLoggedUserName => SecurityService.CurrentLoggedUserName;

        public static UserEntity GetCurrentLoggedInUser() => SecurityService.GetCurrentLoggedInUser();
    }
}
