using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The users and repositories of a Remote Desktop Manager Server, read and changed through its web API by the signed-in user.
    /// </summary>
    public class RDMSSecuritySubDataSource : SecuritySubDataSource
    {
        #region Members
        /// <summary>
        /// The signed-in user as the server last gave it; read again after the data source signs in anew (ResetUserCache).
        /// </summary>
        private UserEntity user;
        #endregion

        #region Properties
        public override bool IsSupported => true;

        public override bool IsUserSupported => true;

        public override bool IsRepositorySupported => true;

        public override bool IsRepositorySwitchSupported => true;

        public override bool IsRepositoryAccessServerSide => true;

        public override bool IsResetPasswordAllowed => true;

        public override bool IsChangePasswordAllowed => true;

        public override bool IsRoleSupported => true;

        public override bool IsCustomRoleSupported => true;

        public override bool IsSecurityGroupSupported => true;

        /// <summary>
        /// The licences are kept in the server's data source settings and assigned to its users.
        /// </summary>
        public override bool IsLicensesSupported => true;

        public override bool IsSystemAdministrator => this.GetUser()?.IsAdministrator ?? false;

        private RDMSConnectionDataSource Server => this.DataSource as RDMSConnectionDataSource;
        #endregion

        #region Methods
        /// <summary>
        /// Changes the password of the signed-in user (none given, or himself) after the server checks his old one; another
        /// user's password is set anew by an administrator.
        /// </summary>
        public override bool ChangePassword(UserEntity user, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, ref string message)
        {
            if (!this.SignedIn())
            {
                return false;
            }

            var current = this.GetUser();
            var password = Daldevel.Utils.StringUtils.FromSecureString(newPassword);
            if (user != null && user.ID != current?.ID)
            {
                return this.ResetPassword(user, password);
            }

            if (!this.Server.Client.ChangePassword(Daldevel.Utils.StringUtils.FromSecureString(oldPassword), password))
            {
                message = Properties.MsgResources.InvalidPasswordEntered;
                return false;
            }

            if (!string.IsNullOrEmpty(this.Server.Password))
            {
                this.Server.Password = password;
            }

            return true;
        }

        public override bool DeleteUser(UserEntity user)
        {
            return this.SignedIn() && this.Server.Client.DeleteUser(user.ID);
        }

        /// <summary>
        /// The server's repositories, kept for offline use; while offline, those kept.
        /// </summary>
        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            if (this.Server?.IsOffline == true)
            {
                return Managers.OfflineManager.GetOfflineRepositories();
            }

            if (!this.SignedIn())
            {
                return new RepositoryEntity[0];
            }

            var repositories = this.Server.Client.GetRepositories() ?? new RepositoryEntity[0];
            Managers.OfflineManager.SaveOfflineRepositories(repositories);
            return repositories;
        }

        public override UserEntity GetUser()
        {
            if (this.user == null && this.Server?.IsLogged == true)
            {
                this.user = this.Server.Client.GetCurrentUser();
            }

            return this.user;
        }

        public override UserEntity GetUser(Guid userInfoID)
        {
            return this.GetUsers().FirstOrDefault(u => u.ID == userInfoID);
        }

        public override UserEntity[] GetUsers()
        {
            return this.SignedIn() ? this.Server.Client.GetUsers() : new UserEntity[0];
        }

        public override bool ResetPassword(UserEntity user, string newPassword)
        {
            return !string.IsNullOrEmpty(newPassword) && this.SignedIn() && this.Server.Client.SaveUser(user, true, newPassword);
        }

        public override SaveDataRowResult SaveUser(UserEntity user, bool isUpdate, string password, SaveUserInfoAdvancedCustomData customData, IEnumerable<Guid> userGroupInfos, SaveUserElement elements)
        {
            if (!this.SignedIn() || !this.Server.Client.SaveUser(user, isUpdate, password, userGroupInfos?.ToArray()))
            {
                return SaveDataRowResult.None;
            }

            if (user.ID == this.user?.ID)
            {
                this.user = null;
            }

            return isUpdate ? SaveDataRowResult.Updated : SaveDataRowResult.Added;
        }

        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            return base.ValidateUserName(userName, integratedSecurity, isNew)
                && (!isNew || !this.GetUsers().Any(u => string.Equals(u.UserSecurity.Name, userName.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        public override RoleEntity[] GetAllRoles(bool includeAllTypes, bool refresh)
        {
            return this.SignedIn() ? this.Server.Client.GetRoles(out _) : new RoleEntity[0];
        }

        public override SaveDataRowResult SaveRole(RoleEntity role, IEnumerable<Guid> userGroupInfos)
        {
            return this.SignedIn() ? this.Server.Client.SaveRole(role, (userGroupInfos ?? new Guid[0]).ToArray()) : SaveDataRowResult.Error;
        }

        public override bool DeleteRole(RoleEntity role)
        {
            return this.SignedIn() && this.Server.Client.DeleteRole(role.ID);
        }

        /// <summary>
        /// Each user of the server and whether it is a member of the role.
        /// </summary>
        public override RoleAssignment[] GetRoleAssignments(Guid roleID)
        {
            if (!this.SignedIn())
            {
                return new RoleAssignment[0];
            }

            var roles = this.Server.Client.GetRoles(out var members);
            var index = Array.FindIndex(roles, r => r.ID == roleID);
            var memberIDs = index < 0 ? new Guid[0] : members[index];
            return this.Server.Client.GetUsers().Select(u => new RoleAssignment
            {
                ID = u.ID,
                Name = u.UserSecurity.Name,
                FullName = u.UserSecurity.Name,
                IsAdministrator = u.IsAdministrator,
                IsMember = memberIDs.Contains(u.ID)
            }).ToArray();
        }

        public override void UpdateRoleUsers(Guid roleID, IEnumerable<RoleAssignment> assignments)
        {
            if (this.SignedIn())
            {
                this.Server.Client.SaveRoleMembers(roleID, assignments.Where(a => a.IsMember).Select(a => a.ID).ToArray());
            }
        }

        public override GroupInfoEntity[] GetGroupInfos()
        {
            return this.SignedIn() ? this.Server.Client.GetGroups() : new GroupInfoEntity[0];
        }

        public override GroupInfoEntity[] GetGroupInfos(Guid userInfoId)
        {
            var groups = this.GetUserGroupInfos(userInfoId);
            return this.GetGroupInfos().Where(g => groups.Any(id => string.Equals(id.ToString(), g.ID, StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        public override Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            return this.SignedIn() ? this.Server.Client.GetUserGroups(userInfoID) : new Guid[0];
        }

        public override Guid[] GetUserGroupInfos()
        {
            var user = this.GetUser();
            return user == null ? new Guid[0] : this.GetUserGroupInfos(user.ID);
        }

        public override SaveDataRowResult SaveGroupInfo(GroupInfoEntity groupInfo)
        {
            return this.SignedIn() ? this.Server.Client.SaveGroup(groupInfo) : SaveDataRowResult.Failure;
        }

        public override bool DeleteGroupInfo(Guid groupInfoID)
        {
            return this.SignedIn() && this.Server.Client.DeleteGroup(groupInfoID.ToString());
        }

        /// <summary>
        /// Each user of the server with the rights it was given on the entries of the security group (none when it was given none).
        /// </summary>
        public override SecurityGroupAssignment[] GetSecurityGroupAssignments(string groupInfoID)
        {
            if (!this.SignedIn())
            {
                return new SecurityGroupAssignment[0];
            }

            var given = this.Server.Client.GetGroupAssignments(groupInfoID);
            return this.Server.Client.GetUsers().Select(u =>
            {
                var rights = given.FirstOrDefault(a => a.UserId == u.ID) ?? new SecurityGroupAssignment();
                rights.UserId = u.ID;
                rights.Name = u.UserSecurity.Name;
                rights.IsAdministrator = u.IsAdministrator;
                return rights;
            }).ToArray();
        }

        public override void UpdateSecurityGroupUsers(string groupInfoID, IEnumerable<SecurityGroupAssignment> assignments)
        {
            if (this.SignedIn())
            {
                this.Server.Client.SaveGroupAssignments(groupInfoID, assignments.Where(a => a.View || a.Add || a.Edit || a.Delete).ToArray());
            }
        }

        /// <summary>
        /// Each user of the server and whether the licence <paramref name="serial"/> is assigned to it.
        /// </summary>
        public override LicenseAssignmentEntity[] GetLicenseUsers(string serial)
        {
            return this.GetUsers().Select(u => new LicenseAssignmentEntity
            {
                UserId = u.ID,
                Name = u.UserSecurity.Name,
                IsAdministrator = u.IsAdministrator,
                Serial = serial,
                IsMember = (u.UserSecurity.Serials ?? new UserSerial[0]).Any(s => s.Serial == serial)
            }).ToArray();
        }

        /// <summary>
        /// Signed in to the server, which is not asked while the data source is offline.
        /// </summary>
        private bool SignedIn()
        {
            if (this.Server?.IsOffline == true)
            {
                return false;
            }

            this.Server?.Login();
            return this.Server?.IsLogged == true;
        }
        #endregion
    }
}
