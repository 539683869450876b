using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security manager of the data source in use: users, roles, security groups and licences, as its security says.
    /// </summary>
    public class CurrentDataSourceSecurityManager : ISecurityManager
    {
        #region Properties
        public DataSourceType DataSourceType => DataSourceService.DataSource?.DataSourceType ?? DataSourceType.Offline;

        public bool UseLegacySecurity => DataSourceService.DataSource?.GetDataSourceSettings()?.UseLegacySecurity ?? false;

        private static SecuritySubDataSource Security => DataSourceService.DataSource?.Security;

        public bool CanUserSaveAzureADUser => Security?.CanUserSaveAzureADUser ?? false;

        public bool IsActiveDirectoryRoleSupported => Security?.IsActiveDirectoryRoleSupported ?? false;

        public bool IsApplicationAccessSupported => Security?.IsApplicationAccessSupported ?? false;

        public bool IsContainedDatabaseUserSupported => Security?.IsContainedDatabaseUserSupported ?? false;

        public bool IsCreateDatabaseLoginSupported => Security?.IsCreateDatabaseLoginSupported ?? false;

        public bool IsCustomRoleSupported => Security?.IsCustomRoleSupported ?? false;

        public bool IsDataSourceExpired => Security?.IsDataSourceExpired ?? false;

        public bool IsDisableSqlUserManagementSupported => Security?.IsDisableSqlUserManagementSupported ?? false;

        public bool IsDisableUserSupported => Security?.IsDisableUserSupported ?? false;

        public bool IsFixSqlLoginSupported => Security?.IsFixSqlLoginSupported ?? false;

        public bool IsLicensesSupported => Security?.IsLicensesSupported ?? false;

        public bool IsLoginEmailSupported => Security?.IsLoginEmailSupported ?? false;

        public bool IsMaximumUserReached => Security?.IsMaximumUserReached ?? false;

        public bool IsRepositorySupported => Security?.IsRepositorySupported ?? false;

        public bool IsResetPasswordAllowed => Security?.IsResetPasswordAllowed ?? false;

        public bool IsRoleSupported => Security?.IsRoleSupported ?? false;

        public bool IsSQLPermissionsForUserSupported => Security?.IsSQLPermissionsForUserSupported ?? false;

        public bool IsSQLWindowsAuthenticationSupported => Security?.IsSQLWindowsAuthenticationSupported ?? false;

        public bool IsTlsOptionSupported => Security?.IsTlsOptionSupported ?? false;

        public bool IsUserEmailInviteSupported => Security?.IsUserEmailInviteSupported ?? false;

        public bool IsUserEmailRequired => Security?.IsUserEmailRequired ?? false;

        public bool IsUserLicenceTypeModeSupported => Security?.IsUserLicenceTypeModeSupported ?? false;

        public bool IsUserMustChangePasswordAtNextLogonSupported => Security?.IsUserMustChangePasswordAtNextLogonSupported ?? false;

        public bool IsUserProfileSupported => Security?.IsUserProfileSupported ?? false;

        public bool IsUserRenameSupported => Security?.IsUserRenameSupported ?? false;

        public bool IsWindowsAuthenticationSupported => Security?.IsWindowsAuthenticationSupported ?? false;
        #endregion

        #region Methods
        public ProductLicense[] GetLicenses()
        {
            return Security?.GetLicenses() ?? new ProductLicense[0];
        }

        public Business.Entities.GroupInfoEntity[] GetAllGroupInfos()
        {
            return Security?.GetGroupInfos() ?? new Business.Entities.GroupInfoEntity[0];
        }

        public Business.Entities.RepositoryEntity[] GetAllRepositories()
        {
            return Security?.GetRepositories() ?? new Business.Entities.RepositoryEntity[0];
        }

        public Business.Entities.UserEntity[] GetAllUsers(bool includeRoles)
        {
            var users = Security?.GetUsers() ?? new Business.Entities.UserEntity[0];
            return includeRoles ? users : users.Where(u => !(u is Business.Entities.RoleEntity)).ToArray();
        }

        public System.Guid[] GetUserGroupInfos(System.Guid userInfoID)
        {
            return Security?.GetUserGroupInfos(userInfoID) ?? new System.Guid[0];
        }

        public System.Guid[] GetUserGroupInfos(System.Guid userInfoID, bool refresh)
        {
            return this.GetUserGroupInfos(userInfoID);
        }

        public bool DeleteGroupInfo(System.Guid groupInfoID)
        {
            return Security?.DeleteGroupInfo(groupInfoID) ?? false;
        }

        public bool DeleteRole(Business.Entities.RoleEntity role)
        {
            return Security?.DeleteRole(role) ?? false;
        }

        public bool DeleteUser(Business.Entities.UserEntity user)
        {
            return Security?.DeleteUser(user) ?? false;
        }

        public void FixSqlLogin(Business.Entities.UserEntity user)
        {
            Security?.FixSqlLogin(user);
        }

        public Business.Entities.RoleEntity[] GetAllRoles(bool includeAllTypes, bool refresh)
        {
            return Security?.GetAllRoles(includeAllTypes, refresh) ?? new Business.Entities.RoleEntity[0];
        }

        public Business.Entities.LicenseAssignmentEntity[] GetLicenseUsers(string serial)
        {
            return Security?.GetLicenseUsers(serial) ?? new Business.Entities.LicenseAssignmentEntity[0];
        }

        public Business.Entities.RoleAssignment[] GetRoleAssignments(System.Guid roleID)
        {
            return Security?.GetRoleAssignments(roleID) ?? new Business.Entities.RoleAssignment[0];
        }

        public Business.Entities.SecurityGroupAssignment[] GetSecurityGroupAssignments(string groupInfoID)
        {
            return Security?.GetSecurityGroupAssignments(groupInfoID) ?? new Business.Entities.SecurityGroupAssignment[0];
        }

        public Business.Entities.UserInfoTemplate[] GetUserTemplates()
        {
            return Security?.GetUserTemplates() ?? new Business.Entities.UserInfoTemplate[0];
        }

        public bool ResetPassword(Business.Entities.UserEntity user, string newPassword)
        {
            return Security?.ResetPassword(user, newPassword) ?? false;
        }

        public SaveDataRowResult SaveGroupInfo(Business.Entities.GroupInfoEntity groupInfo)
        {
            return Security?.SaveGroupInfo(groupInfo) ?? SaveDataRowResult.Failure;
        }

        public SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos)
        {
            return Security?.SaveRole(role, userGroupInfos) ?? SaveDataRowResult.Error;
        }

        public SaveDataRowResult SaveUser(Business.Entities.UserEntity user, bool isUpdate, string password, Business.Entities.SaveUserInfoAdvancedCustomData customData, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos, SaveUserElement elements)
        {
            return Security?.SaveUser(user, isUpdate, password, customData, userGroupInfos, elements) ?? SaveDataRowResult.Error;
        }

        public ServerUserType[] SupportedServerUserTypes()
        {
            return Security?.SupportedServerUserTypes() ?? new ServerUserType[0];
        }

        public void UpdateRoleUsers(System.Guid roleID, System.Collections.Generic.IEnumerable<Business.Entities.RoleAssignment> assignments)
        {
            Security?.UpdateRoleUsers(roleID, assignments);
        }

        public void UpdateSecurityGroupUsers(string groupInfoID, System.Collections.Generic.IEnumerable<Business.Entities.SecurityGroupAssignment> assignments)
        {
            Security?.UpdateSecurityGroupUsers(groupInfoID, assignments);
        }

        public bool UpdateUserName(Business.Entities.UserEntity user)
        {
            return Security?.UpdateUserName(user) ?? false;
        }

        public bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            return Security?.ValidateUserName(userName, integratedSecurity, isNew) ?? false;
        }

        public void LogUserAdded(Business.Entities.UserEntity user)
        {
            LogManager.LogDebug(string.Format("Security: user added {0}", user?.UserSecurity?.Name));
        }

        public void LogUserEdited(Business.Entities.UserEntity user)
        {
            LogManager.LogDebug(string.Format("Security: user edited {0}", user?.UserSecurity?.Name));
        }

        public void LogUserDeleted(Business.Entities.UserEntity user)
        {
            LogManager.LogDebug(string.Format("Security: user deleted {0}", user?.UserSecurity?.Name));
        }

        public void LogRoleAdded(Business.Entities.RoleEntity role)
        {
            LogManager.LogDebug(string.Format("Security: role added {0}", role?.UserSecurity?.Name));
        }

        public void LogRoleEdited(Business.Entities.RoleEntity role)
        {
            LogManager.LogDebug(string.Format("Security: role edited {0}", role?.UserSecurity?.Name));
        }

        public void LogRoleDeleted(Business.Entities.RoleEntity role)
        {
            LogManager.LogDebug(string.Format("Security: role deleted {0}", role?.UserSecurity?.Name));
        }

        public void LogGroupAdded(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogDebug(string.Format("Security: group added {0}", groupInfo?.Name));
        }

        public void LogGroupEdited(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogDebug(string.Format("Security: group edited {0}", groupInfo?.Name));
        }

        public void LogGroupDeleted(Business.Entities.GroupInfoEntity groupInfo)
        {
            LogManager.LogDebug(string.Format("Security: group deleted {0}", groupInfo?.Name));
        }
        #endregion
    }
}
