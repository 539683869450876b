using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The security groups of the current data source.
    /// </summary>
    public static class GroupInfoService
    {
        #region Methods
        /// <summary>
        /// Whether another security group (not the one of this ID) already has the name.
        /// </summary>
        public static bool DuplicateExists(string name, Guid groupInfoID, Managers.ISecurityManager manager)
        {
            return (manager?.GetAllGroupInfos() ?? new GroupInfoEntity[0])
                .Any(groupInfo => string.Equals(groupInfo.Name, name, StringComparison.OrdinalIgnoreCase)
                                  && !(Guid.TryParse(groupInfo.ID, out var id) && id == groupInfoID));
        }
        #endregion
    }
}
