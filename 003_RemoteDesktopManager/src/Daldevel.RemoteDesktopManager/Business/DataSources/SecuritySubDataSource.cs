namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SecuritySubDataSource : SubDataSource
    {
        public virtual bool IsSecurityGroupSupported => false;

        public virtual bool IsPrivateVaultSecurityProviderSupported => false;

        public virtual bool IsSupported => false;

        public virtual bool IsOfflinePasswordValidationSupported => false;

        public virtual bool ForcePublicIPValidation()
        {
            return false;
        }

        public virtual Entities.UserEntity GetUser()
        {
            return null;
        }

        public virtual Entities.UserEntity GetUser(System.Guid userInfoID)
        {
            return null;
        }

        public virtual bool ValidateOfflinePassword(Security.SecurityInfo securityInfo)
        {
            return securityInfo != null;
        }

        /// <summary>
        /// Changes the password of the user (the current user when none is given); false, with the reason in message when there is one, when it was not changed.
        /// </summary>
        public virtual bool ChangePassword(Entities.UserEntity user, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, ref string message)
        {
            return false;
        }

        public virtual bool IsConnectionUserOverrideSupported => false;

        public virtual bool IsCustomRoleSupported => false;

        public virtual bool IsLicensesSupported => false;

        /// <summary>
        /// The product licenses that the data source holds; none where licenses are not supported.
        /// </summary>
        public virtual ProductLicense[] GetLicenses()
        {
            return new ProductLicense[0];
        }

        public virtual bool IsPrivateVaultDatabaseSupported => false;

        public virtual bool IsPrivateVaultSupported => false;

        public virtual bool IsRepositoryAccessServerSide => false;

        public virtual bool IsRoleSupported => false;

        public virtual bool IsRepositorySupported => false;

        public virtual bool IsRepositorySwitchSupported => false;

        public virtual bool IsTransferRepositoryRemote => false;

        public virtual bool IsTransferRepositorySupported => false;

        public virtual bool IsUserSupported => false;

        public virtual bool IsOfflineTwoFactorSupported => false;

        public virtual bool IsSystemAdministrator => false;

        public virtual bool IsWindowsAuthenticationSupported => false;

        public virtual string GetConnectionOverrides()
        {
            return null;
        }

        public virtual string GetConnectionOverridesHash()
        {
            return null;
        }

        public virtual Entities.GroupInfoEntity[] GetGroupInfos()
        {
            return new Entities.GroupInfoEntity[0];
        }

        public virtual Entities.GroupInfoEntity[] GetGroupInfos(System.Guid userInfoId)
        {
            return new Entities.GroupInfoEntity[0];
        }

        public virtual Entities.RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            return new Entities.RepositoryEntity[0];
        }

        public virtual System.Guid[] GetUserGroupInfos()
        {
            return new System.Guid[0];
        }

        public virtual System.Guid[] GetUserGroupInfos(System.Guid userInfoID)
        {
            return new System.Guid[0];
        }

        public virtual Entities.UserEntity[] GetUsers()
        {
            return new Entities.UserEntity[0];
        }

        public virtual void TransferConnectionsRemotely(Connection[] connectionsToTransfer, System.Guid sourceRepositoryID, System.Guid destinationRepositoryID)
        {
        }

        protected virtual string GetWebUIUrl(SecurityManagementOpenMode mode)
        {
            return null;
        }

        public virtual SQLPermissionEntity GetSQLPermissionsForUser(string userName)
        {
            return null;
        }

        public virtual bool IsChangePasswordAllowed => false;

        public virtual bool IsPromptRefreshAllVaultsOnStartupSupported => false;

        public virtual bool IsTwoFactorSupported => false;

        public virtual bool IsWebUISupported(SecurityManagementOpenMode mode)
        {
            return false;
        }

        public virtual void OpenWebUI(SecurityManagementOpenMode mode)
        {
        }

        public virtual bool CanUserSaveAzureADUser => false;

        public virtual bool IsActiveDirectoryRoleSupported => false;

        public virtual bool IsApplicationAccessSupported => false;

        public virtual bool IsContainedDatabaseUserSupported => false;

        public virtual bool IsCreateDatabaseLoginSupported => false;

        public virtual bool IsDataSourceExpired => false;

        public virtual bool IsDisableSqlUserManagementSupported => false;

        public virtual bool IsDisableUserSupported => false;

        public virtual bool IsFixSqlLoginSupported => false;

        public virtual bool IsLoginEmailSupported => false;

        public virtual bool IsMaximumUserReached => false;

        public virtual bool IsResetPasswordAllowed => false;

        public virtual bool IsSQLPermissionsForUserSupported => false;

        public virtual bool IsSQLWindowsAuthenticationSupported => false;

        public virtual bool IsTlsOptionSupported => false;

        public virtual bool IsUserEmailInviteSupported => false;

        public virtual bool IsUserEmailRequired => false;

        public virtual bool IsUserLicenceTypeModeSupported => false;

        public virtual bool IsUserMustChangePasswordAtNextLogonSupported => false;

        public virtual bool IsUserProfileSupported => false;

        public virtual bool IsUserRenameSupported => false;

        public virtual bool DeleteGroupInfo(System.Guid groupInfoID)
        {
            return false;
        }

        public virtual bool DeleteRole(Entities.RoleEntity role)
        {
            return false;
        }

        public virtual bool DeleteUser(Entities.UserEntity user)
        {
            return false;
        }

        public virtual void FixSqlLogin(Entities.UserEntity user)
        {
        }

        public virtual Entities.RoleEntity[] GetAllRoles(bool includeAllTypes, bool refresh)
        {
            return new Entities.RoleEntity[0];
        }

        public virtual Entities.LicenseAssignmentEntity[] GetLicenseUsers(string serial)
        {
            return new Entities.LicenseAssignmentEntity[0];
        }

        public virtual Entities.RoleAssignment[] GetRoleAssignments(System.Guid roleID)
        {
            return new Entities.RoleAssignment[0];
        }

        public virtual Entities.SecurityGroupAssignment[] GetSecurityGroupAssignments(string groupInfoID)
        {
            return new Entities.SecurityGroupAssignment[0];
        }

        public virtual Entities.UserInfoTemplate[] GetUserTemplates()
        {
            return new Entities.UserInfoTemplate[0];
        }

        public virtual bool ResetPassword(Entities.UserEntity user, string newPassword)
        {
            return false;
        }

        public virtual SaveDataRowResult SaveGroupInfo(Entities.GroupInfoEntity groupInfo)
        {
            return SaveDataRowResult.Failure;
        }

        public virtual SaveDataRowResult SaveRole(Entities.RoleEntity role, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos)
        {
            return SaveDataRowResult.Error;
        }

        public virtual SaveDataRowResult SaveUser(Entities.UserEntity user, bool isUpdate, string password, Entities.SaveUserInfoAdvancedCustomData customData, System.Collections.Generic.IEnumerable<System.Guid> userGroupInfos, SaveUserElement elements)
        {
            return SaveDataRowResult.Error;
        }

        public virtual ServerUserType[] SupportedServerUserTypes()
        {
            return new ServerUserType[0];
        }

        public virtual void UpdateRoleUsers(System.Guid roleID, System.Collections.Generic.IEnumerable<Entities.RoleAssignment> assignments)
        {
        }

        public virtual void UpdateSecurityGroupUsers(string groupInfoID, System.Collections.Generic.IEnumerable<Entities.SecurityGroupAssignment> assignments)
        {
        }

        public virtual bool UpdateUserName(Entities.UserEntity user)
        {
            return false;
        }

        public virtual bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            return !string.IsNullOrWhiteSpace(userName);
        }

        public virtual bool IsPasswordPwnedUsageRequiredSupported => false;
    }
}
