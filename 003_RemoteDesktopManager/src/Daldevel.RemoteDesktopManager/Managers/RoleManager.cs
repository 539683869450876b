using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RoleManager
    {
        #region Methods
        public static UserEntity GetRole(string roleID, bool refresh, bool useCache)
        {
            return RoleService.GetRole(roleID, refresh, useCache);
        }
        #endregion

        public static bool DuplicateExists(string name, string roleID, ISecurityManager manager)
        {
            return RoleService.DuplicateExists(name, roleID, manager);
        }
    }
}
