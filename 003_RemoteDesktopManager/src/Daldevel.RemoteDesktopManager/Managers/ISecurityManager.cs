namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface ISecurityManager
    {
        Business.ProductLicense[] GetLicenses();

        DataSourceType DataSourceType { get; }

        bool UseLegacySecurity { get; }

        Business.Entities.GroupInfoEntity[] GetAllGroupInfos();

        Business.Entities.RepositoryEntity[] GetAllRepositories();

        Business.Entities.UserEntity[] GetAllUsers(bool includeRoles);

        System.Guid[] GetUserGroupInfos(System.Guid userInfoID);

        System.Guid[] GetUserGroupInfos(System.Guid userInfoID, bool refresh);

        bool CanUserSaveAzureADUser { get; }

        bool IsActiveDirectoryRoleSupported { get; }

        bool IsApplicationAccessSupported { get; }

        bool IsContainedDatabaseUserSupported { get; }

        bool IsCreateDatabaseLoginSupported { get; }

        bool IsCustomRoleSupported { get; }

        bool IsDataSourceExpired { get; }

        bool IsDisableSqlUserManagementSupported { get; }

        bool IsDisableUserSupported { get; }

        bool IsFixSqlLoginSupported { get; }

        bool IsLicensesSupported { get; }

        bool IsMaximumUserReached { get; }

        bool IsRepositorySupported { get; }

        bool IsResetPasswordAllowed { get; }

        bool IsRoleSupported { get; }

        bool IsSQLPermissionsForUserSupported { get; }

        bool IsSQLWindowsAuthenticationSupported { get; }

        bool IsTlsOptionSupported { get; }

        bool IsUserEmailInviteSupported { get; }

        bool IsUserEmailRequired { get; }

        bool IsUserLicenceTypeModeSupported { get; }

        bool IsUserMustChangePasswordAtNextLogonSupported { get; }

        bool IsUserProfileSupported { get; }

        bool IsUserRenameSupported { get; }

        bool IsWindowsAuthenticationSupported { get; }

        bool DeleteGroupInfo(System.Guid groupInfoID);

        bool DeleteRole(Business.Entities.RoleEntity role);

        bool DeleteUser(Business.Entities.UserEntity user);

        void FixSqlLogin(Business.Entities.UserEntity user);

        Business.Entities.RoleEntity[] GetAllRoles(bool includeAllTypes, bool refresh);

        Business.Entities.LicenseAssignmentEntity[] GetLicenseUsers(string serial);

        Business.Entities.RoleAssignment[] GetRoleAssignments(System.Guid roleID);

        Business.Entities.SecurityGroupAssignment[] GetSecurityGroupAssignments(string groupInfoID);

        Business.Entities.UserInfoTemplate[] GetUserTemplates();

        bool ResetPassword(Business.Entities.UserEntity user, string newPassword);

        SaveDataRowResult SaveGroupInfo(Business.Entities.GroupInfoEntity groupInfo);

        SaveDataRowResult SaveRole(Business.Entities.RoleEntity role, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos);

        SaveDataRowResult SaveUser(Business.Entities.UserEntity user, bool isUpdate, string password, Business.Entities.SaveUserInfoAdvancedCustomData customData, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos, SaveUserElement elements);

        ServerUserType[] SupportedServerUserTypes();

        void UpdateRoleUsers(System.Guid roleID, System.Collections.Generic.IEnumerable<Business.Entities.RoleAssignment> assignments);

        void UpdateSecurityGroupUsers(string groupInfoID, System.Collections.Generic.IEnumerable<Business.Entities.SecurityGroupAssignment> assignments);

        bool UpdateUserName(Business.Entities.UserEntity user);

        bool ValidateUserName(string userName, bool integratedSecurity, bool isNew);

        void LogUserAdded(Business.Entities.UserEntity user);

        void LogUserEdited(Business.Entities.UserEntity user);

        void LogUserDeleted(Business.Entities.UserEntity user);

        void LogRoleAdded(Business.Entities.RoleEntity role);

        void LogRoleEdited(Business.Entities.RoleEntity role);

        void LogRoleDeleted(Business.Entities.RoleEntity role);

        void LogGroupAdded(Business.Entities.GroupInfoEntity groupInfo);

        void LogGroupEdited(Business.Entities.GroupInfoEntity groupInfo);

        void LogGroupDeleted(Business.Entities.GroupInfoEntity groupInfo);
    }
}
