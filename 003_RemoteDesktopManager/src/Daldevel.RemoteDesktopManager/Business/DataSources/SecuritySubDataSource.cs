namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SecuritySubDataSource
    {
        public virtual bool IsSecurityGroupSupported => false;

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

        public virtual SQLPermissionEntity GetSQLPermissionsForUser(string userName)
        {
            return null;
        }
    }
}
