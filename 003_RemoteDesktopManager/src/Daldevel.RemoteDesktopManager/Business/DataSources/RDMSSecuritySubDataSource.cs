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

        public override RepositoryEntity[] GetRepositories(bool includeDefault = false)
        {
            return this.SignedIn() ? this.Server.Client.GetRepositories() ?? new RepositoryEntity[0] : new RepositoryEntity[0];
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
            if (!this.SignedIn() || !this.Server.Client.SaveUser(user, isUpdate, password))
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

        private bool SignedIn()
        {
            this.Server?.Login();
            return this.Server?.IsLogged == true;
        }
        #endregion
    }
}
