using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The users of the current data source's security.
    /// </summary>
    public static class UserService
    {
        #region Methods
        /// <summary>
        /// Whether another user (not the one of this ID) already has the name.
        /// </summary>
        public static bool UserInfoDuplicateExists(string userName, string userInfoID, Managers.ISecurityManager manager)
        {
            return (manager?.GetAllUsers(true) ?? new UserEntity[0])
                .Any(user => string.Equals(user.UserSecurity.Name, userName, StringComparison.OrdinalIgnoreCase)
                             && !string.Equals(user.UserSecurity.ID.ToString(), userInfoID, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
