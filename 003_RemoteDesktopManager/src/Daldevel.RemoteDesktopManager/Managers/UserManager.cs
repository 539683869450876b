using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UserManager
    {
        #region Methods
        public static bool UserInfoDuplicateExists(string userName, string userInfoID, ISecurityManager manager)
        {
            return UserService.UserInfoDuplicateExists(userName, userInfoID, manager);
        }
        #endregion
    }
}
