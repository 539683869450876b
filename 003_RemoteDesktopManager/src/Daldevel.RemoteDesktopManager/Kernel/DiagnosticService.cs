using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Checks of the open data source's entries.
    /// </summary>
    public static class DiagnosticService
    {
        #region Methods
        /// <summary>
        /// The group entries whose group path is held by another group entry too.
        /// </summary>
        public static IEnumerable<Connection> AnalyseDuplicateGroups()
        {
            return DataSourceService.DataSource.GetConnections()
                .Where(c => c.ConnectionType == ConnectionType.Group)
                .GroupBy(c => c.Group, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .SelectMany(g => g);
        }
        #endregion
    }
}
