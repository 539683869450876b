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

                // Offline, the user's rights are those the offline cache kept (OfflineManager.LoadSecurity).
                var user = security.GetUser();
                if (user == null && DataSourceService.DataSource.IsOffline && OfflineSecurityInfo != null)
                {
                    return OfflineSecurityInfo.IsAdministrator;
                }

                return user != null && (user.IsAdministrator || user.UserSecurity?.IsAdministrator == true);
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
        /// Whether the user may change the entries of the group: as for adding to it.
        /// </summary>
        public static CanSaveResult CanEditInGroup(string group)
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

        /// <summary>
        /// The custom security follows the data source's settings: its offline mode.
        /// </summary>
        public static void ApplyDataSourceSettings(Managers.ConnectionEngine engine)
        {
            CustomSecurity.OfflineMode = engine.DataSourceSettings.AllowOfflineMode ? engine.DataSourceSettings.OfflineMode : OfflineMode.None;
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

        /// <summary>
        /// Whether the user may add entries to the current data source.
        /// </summary>
        public static bool CanMove => CanChange();

        public static bool AllowAdd => CanChange();

        public static Managers.ISecurityManager DefaultManager { get; } = new Managers.DefaultSecurityManager();

        /// <summary>
        /// Whether the user may export entries with their credentials: an administrator, or anyone in a data source without security.
        /// </summary>
        public static bool CanExport => IsAdministrator || !HasSecurityManagement();

        /// <summary>
        /// Whether the user may see the information of the entries (asset, contact, notes): an administrator, or anyone in a data source without security.
        /// </summary>
        public static bool CanViewInformations => IsAdministrator || !HasSecurityManagement();

        /// <summary>
        /// The password that encrypts the entries saved in unsafe mode in the current data source.
        /// </summary>
        public static string ConnectionUnsafePassword => DataSourceService.DataSource?.GetDataSourceSettings()?.ConnectionUnsafePassword ?? string.Empty;

        /// <summary>
        /// The ID of the security record of the user logged on the current data source; empty when the data source has no user.
        /// </summary>
        public static string[] CurrentRoles => DataSourceService.DataSource?.Security?.GetUser()?.UserSecurity?.Roles ?? new string[0];

        /// <summary>
        /// The name of the operating system user running the program.
        /// </summary>
        public static string CurrentWindowsUserName => Environment.UserName;

        public static Guid UserInfoID => DataSourceService.DataSource?.Security?.GetUser()?.UserSecurity?.ID ?? Guid.Empty;

        /// <summary>
        /// Whether the user may see the password of the entry: an administrator, or anyone in a data source without security.
        /// </summary>
        public static bool AllowRevealPassword(Connection connection)
        {
            return connection != null && (connection.AllowViewPasswordAction || IsAdministrator);
        }

        public static CanSaveResult CanDelete(Connection connection)
        {
            return new CanSaveResult { Result = connection != null && CanChange() };
        }

        /// <summary>
        /// Whether the user may view or copy the password of the entry; a data entry can keep its password for administrators.
        /// </summary>
        public static bool CanViewPassword(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !IsAdministrator)
            {
                return false;
            }

            return IsAdministrator || connection.AllowClipboard || connection.AllowViewPasswordAction;
        }

        public static bool EnableAdd(Connection connection)
        {
            return connection != null && CanAddInGroup(connection.Group).Result;
        }

        /// <summary>
        /// Whether the user may import entries into the current data source.
        /// </summary>
        public static bool CanImport => CanChange();

        /// <summary>
        /// Whether the user may add an entry beside the one selected, or at the root when the root is selected.
        /// </summary>
        public static bool EnableAdd(Connection connection, bool isRootSelected)
        {
            return isRootSelected ? CanAddInGroup(null).Result : EnableAdd(connection);
        }

        public static bool EnableDelete(Connection connection)
        {
            return connection != null && CanDelete(connection).Result;
        }

        public static bool EnableEdit(Connection connection)
        {
            return connection != null && CanEdit(connection).Result;
        }

        /// <summary>
        /// Whether the current data source has users and rights to manage.
        /// </summary>
        public static bool HasSecurityManagement()
        {
            return DataSourceService.DataSource?.Security?.IsSupported ?? false;
        }

        /// <summary>
        /// The name of the user logged on the current data source; the operating system user where the data source has no users.
        /// </summary>
        public static string CurrentLoggedUserName => GetCurrentLoggedInUser()?.UserSecurity?.Name ?? CurrentWindowsUserName;

        public static UserEntity GetCurrentLoggedInUser()
        {
            return DataSourceService.DataSource?.Security?.GetUser();
        }
    }
}
