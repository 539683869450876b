using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SessionToolManager
    {
        internal static bool IsMacro(Connection connection)
        {
            return SessionToolService.IsMacro(connection);
        }

        internal static bool IsMacroOrScriptOnly(Connection connection)
        {
            return SessionToolService.IsMacroOrScriptOnly(connection);
        }

        internal static bool IsMacroScriptTool(Connection connection)
        {
            return SessionToolService.IsMacroScriptTool(connection);
        }

        internal static bool PrepareCredentials(Connection session)
        {
            return SessionToolService.PrepareCredentials(session);
        }
    }
}
