using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The groups that an entry inherits its settings from, read from the engine that holds the entry.
    /// </summary>
    public static class GroupConnectionTypeService
    {
        #region Fields
        private static readonly ConnectionTypeDescriptor FolderDescriptor = new ConnectionTypeDescriptor("Folder", ConnectionType.Group, "Group");
        #endregion

        #region Methods
        public static Connection[] GetInheritedGroups(Connection connection, bool includeParent)
        {
            var engine = connection != null && connection.IsPrivate ? EngineCurrencyManager.PrivateVaultEngine : EngineCurrencyManager.DataSourceEngine;
            if (connection == null || engine == null)
            {
                return Array.Empty<Connection>();
            }

            return engine.GetInheritedGroups(connection, includeParent);
        }

        /// <summary>
        /// The path of the folder above a group path: "A\\B" gives "A", "A" gives "".
        /// </summary>
        public static string GetParentGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return string.Empty;
            }

            var index = group.TrimEnd('\\').LastIndexOf('\\');
            return index < 0 ? string.Empty : group.Substring(0, index);
        }

        /// <summary>
        /// Whether another group entry of the same path is already in the data source (or the private vault).
        /// </summary>
        /// <summary>
        /// The folder and each of its parent folders, from the top one down: "A\\B" gives "A" and "A\\B".
        /// </summary>
        public static List<string> GetMultiGroups(string group)
        {
            var groups = new List<string>();
            string current = string.Empty;

            foreach (string part in (group ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                current = string.IsNullOrEmpty(current) ? part : current + "\\" + part;
                groups.Add(current);
            }

            return groups;
        }

        public static bool IsDuplicate(Connection connection, bool privateVault, bool ignoreCase)
        {
            var engine = privateVault ? EngineCurrencyManager.PrivateVaultEngine : EngineCurrencyManager.DataSourceEngine;
            if (connection == null || engine == null)
            {
                return false;
            }

            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var other in engine.Connections)
            {
                if (other.ID != connection.ID && other.ConnectionType == ConnectionType.Group && string.Equals(other.Group, connection.Group, comparison))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// The descriptor of folder entries; every kind of folder is described by it.
        /// </summary>
        public static ConnectionTypeDescriptor Find(GroupConnectionType groupType, string subType)
        {
            return ConnectionTypeService.Descriptors.FirstOrDefault(d => d.ConnectionType == ConnectionType.Group) ?? FolderDescriptor;
        }
    }
}
