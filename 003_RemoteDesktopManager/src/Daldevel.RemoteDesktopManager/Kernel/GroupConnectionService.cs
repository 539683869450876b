using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The groups an entry can be put in.
    /// </summary>
    public static class GroupConnectionService
    {
        #region Methods
        /// <summary>
        /// The group entries among the given ones, less the entry itself and the groups below it (a group can't be moved into itself).
        /// </summary>
        public static Connection[] GetAvailableGroups(Connection[] connections, Connection connection)
        {
            var groups = new List<Connection>();

            foreach (var candidate in connections ?? Array.Empty<Connection>())
            {
                if (candidate == null || candidate.ConnectionType != ConnectionType.Group)
                {
                    continue;
                }

                if (connection != null && (candidate.ID == connection.ID || IsBelow(candidate, connection)))
                {
                    continue;
                }

                groups.Add(candidate);
            }

            return groups.ToArray();
        }

        /// <summary>
        /// A group path with its parts trimmed, the empty parts and the surrounding separators taken out; each group of a list (";") is cleaned.
        /// </summary>
        /// <summary>
        /// The folder entries of each level of a group path, from the top one down; the folders that the engine doesn't hold are made
        /// as virtual folders (or given as null when allowNull); the last level is left out for a folder entry's own path (isGroup).
        /// </summary>
        public static IEnumerable<Connection> SplitInGroupConnections(ConnectionEngine engine, string group, bool allowNull, bool isGroup)
        {
            var result = new List<Connection>();
            if (string.IsNullOrEmpty(group))
            {
                return result;
            }

            var parts = group.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            var count = isGroup ? parts.Length - 1 : parts.Length;
            var existing = engine?.Connections ?? new Connection[0];
            var path = string.Empty;

            for (var i = 0; i < count; i++)
            {
                path = i == 0 ? parts[i] : path + "\\" + parts[i];
                var folder = existing.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && string.Equals(c.GroupMain, path, StringComparison.OrdinalIgnoreCase));

                if (folder == null && !allowNull)
                {
                    folder = ConnectionService.CreateGroupConnection(path);
                    folder.GroupDetails.IsVirtual = true;
                }

                result.Add(folder);
            }

            return result;
        }

        public static string SanitizeGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return string.Empty;
            }

            var groups = group.Split(';').Select(g => string.Join("\\", g.Split('\\').Select(p => p.Trim()).Where(p => p.Length > 0)));
            return string.Join(";", groups.Where(g => g.Length > 0).Distinct());
        }

        /// <summary>
        /// Whether the group (or one of a list, ";") lies outside the departments that the current data source keeps the user to.
        /// </summary>
        public static bool IsCrossDepartment(string group)
        {
            var filters = DataSourceService.DataSource?.Filters;
            if (filters == null || !filters.HasDepartments || string.IsNullOrEmpty(group))
            {
                return false;
            }

            foreach (string path in group.Split(';').Where(g => g.Length > 0))
            {
                string department = path.Split('\\')[0];
                if (!filters.Departments.Any(d => string.Equals(d, department, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsBelow(Connection candidate, Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Group || string.IsNullOrEmpty(connection.Group) || string.IsNullOrEmpty(candidate.Group))
            {
                return false;
            }

            return candidate.Group.StartsWith(connection.Group + "\\", StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
