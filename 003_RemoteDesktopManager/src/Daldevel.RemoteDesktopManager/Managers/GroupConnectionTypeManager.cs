using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GroupConnectionTypeManager
    {
        #region Methods
        public static bool IsDuplicate(Connection connection, bool privateVault, bool ignoreCase)
        {
            return GroupConnectionTypeService.IsDuplicate(connection, privateVault, ignoreCase);
        }

        public static Connection[] GetInheritedGroups(Connection connection)
        {
            return GroupConnectionTypeService.GetInheritedGroups(connection, false);
        }

        public static Connection[] GetInheritedGroups(Connection connection, bool includeParent)
        {
            return GroupConnectionTypeService.GetInheritedGroups(connection, includeParent);
        }

        public static List<string> GetMultiGroups(string group)
        {
            return GroupConnectionTypeService.GetMultiGroups(group);
        }

        public static string GetParentGroup(string group)
        {
            return GroupConnectionTypeService.GetParentGroup(group);
        }

        public static bool IsCrossDepartment(string group)
        {
            return GroupConnectionService.IsCrossDepartment(group);
        }

        public static string SanitizeGroup(string group)
        {
            return GroupConnectionService.SanitizeGroup(group);
        }
        #endregion

        public static ConnectionTypeDescriptor Find(GroupConnectionType groupType, string subType)
        {
            return GroupConnectionTypeService.Find(groupType, subType);
        }
    }
}
