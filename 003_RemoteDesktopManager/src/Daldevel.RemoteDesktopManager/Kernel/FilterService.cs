using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The filter typed over the entry list: the entries whose name or host contains it.
    /// </summary>
    public static class FilterService
    {
        #region Properties
        public static string Filter { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The selected entries, and for each selected folder the entries in it that the filter shows.
        /// </summary>
        public static Connection[] GetAllConnectionsFromFilteredConnectionList(Connection[] connections)
        {
            var result = new List<Connection>();
            if (connections == null)
            {
                return result.ToArray();
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            foreach (var connection in connections)
            {
                if (!result.Contains(connection))
                {
                    result.Add(connection);
                }

                if (connection.ConnectionType != ConnectionType.Group || engine == null || string.IsNullOrEmpty(connection.Group))
                {
                    continue;
                }

                foreach (var child in engine.Connections)
                {
                    if (IsInGroup(child, connection.Group) && Matches(child) && !result.Contains(child))
                    {
                        result.Add(child);
                    }
                }
            }

            return result.ToArray();
        }

        public static bool Matches(Connection connection)
        {
            if (string.IsNullOrEmpty(Filter))
            {
                return true;
            }

            return (connection.Name ?? string.Empty).IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0
                || (connection.Host ?? string.Empty).IndexOf(Filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsInGroup(Connection connection, string group)
        {
            return connection.Groups.Any(g => string.Equals(g, group, StringComparison.OrdinalIgnoreCase) || g.StartsWith(group + "\\", StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
