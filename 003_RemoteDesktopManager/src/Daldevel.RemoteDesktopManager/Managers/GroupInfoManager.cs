using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GroupInfoManager
    {
        #region Methods
        public static bool DuplicateExists(string name, Guid groupInfoID, ISecurityManager manager)
        {
            return GroupInfoService.DuplicateExists(name, groupInfoID, manager);
        }
        #endregion
    }
}
