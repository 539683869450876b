/*
 * Exposes the service's duplicate-group analysis to the application layer as a lazily typed
 * sequence of connections, with no logic of its own.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DiagnosticManager
    {
        internal static IEnumerable<Connection> AnalyseDuplicateGroups()
        {
            return DiagnosticService.AnalyseDuplicateGroups();
        }
    }
}
