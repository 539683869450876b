using System;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Security;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The rights of the user logged on the current data source.
    /// </summary>
    public static class SecurityService
    {
        #region Fields
        private static UserEntity timeBasedAccessUser;
        private static Timer timeBasedAccessTimer;
        #endregion

        #region Properties
        /// <summary>
        /// Whether the macros that are typed into a session may type its password, as the data source's settings say.
        /// </summary>
        public static bool AllowSendKeyPassword => DataSourceService.DataSource?.GetDataSourceSettings()?.AllowSendKeyPassword ?? false;

        /// <summary>
        /// The user of a data source without security manages it; otherwise the data source's user record says.
        /// </summary>
        public static bool IsAdministrator
        {
            get
            {
                var security = DataSourceService.DataSource?.Security;
                if (security == null || !security.IsSupported)
                {
                    return true;
                }

                return security.GetUser()?.IsAdministrator ?? false;
            }
        }

        public static CustomSecurity CustomSecurity { get; set; } = new CustomSecurity();

        public static SecurityInfo OfflineSecurityInfo { get; private set; }

        /// <summary>
        /// The ID of the security record of the user logged on the current data source; empty when the data source has no user.
        /// </summary>
        public static string UserInfoIDValue => DataSourceService.DataSource?.Security?.GetUser()?.UserSecurity?.ID.ToString() ?? string.Empty;

        public static Timer TimeBasedAccessTimer => timeBasedAccessTimer ?? (timeBasedAccessTimer = CreateTimeBasedAccessTimer());
        #endregion

        #region Methods
        /// <summary>
        /// Whether the user may add entries in the group: not in a read-only data source; in one with security, an administrator.
        /// </summary>
        public static CanSaveResult CanAddInGroup(string group)
        {
            return new CanSaveResult { Result = CanChange() };
        }

        /// <summary>
        /// Whether the user may edit the entry: not in a read-only data source; in one with security, an administrator.
        /// </summary>
        public static CanSaveResult CanEdit(Connection connection)
        {
            return new CanSaveResult { Result = connection != null && CanChange() };
        }

        public static SecurityInfo GetOfflineSecurityInfo()
        {
            var dataSource = DataSourceService.DataSource;
            var user = dataSource?.Security?.GetUser();
            var canChange = !(dataSource?.IsReadOnly ?? true);

            return new SecurityInfo
            {
                CanAdd = canChange,
                CanDelete = canChange,
                CanEdit = canChange,
                IsAdministrator = IsAdministrator,
                UserInfoID = user?.UserSecurity?.ID ?? Guid.Empty,
                UserOverrideString = user?.UserAccount?.ConnectionOverrides,
            };
        }

        public static void SetOfflineSecurityInfo(SecurityInfo securityInfo)
        {
            OfflineSecurityInfo = securityInfo;
        }

        public static bool VerifyUserTimeBasedAccess(UserEntity user)
        {
            timeBasedAccessUser = user;
            return true;
        }

        private static bool CanChange()
        {
            var dataSource = DataSourceService.DataSource;
            if (dataSource != null && dataSource.IsReadOnly)
            {
                return false;
            }

            return IsAdministrator;
        }

        private static Timer CreateTimeBasedAccessTimer()
        {
            var timer = new Timer(60000) { AutoReset = true };
            timer.Elapsed += (sender, e) =>
            {
                if (!VerifyUserTimeBasedAccess(timeBasedAccessUser))
                {
                    timer.Stop();
                    DataSourceService.DataSource?.Logoff(false);
                }
            };

            return timer;
        }
        #endregion
    }
}
