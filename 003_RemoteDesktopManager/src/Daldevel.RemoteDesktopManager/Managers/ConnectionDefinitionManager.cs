using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionDefinitionManager
    {
        #region Properties
        public static System.Guid DefaultRepositoryID => ConnectionDefinitionService.DefaultRepositoryID;
        #endregion

        #region Methods
        public static bool IsApplicationTool(Connection connection)
        {
            return ConnectionDefinitionService.IsApplicationTool(connection);
        }

        public static bool IsPlaylistType(Connection connection)
        {
            return ConnectionDefinitionService.IsPlaylistType(connection);
        }

        public static bool IsSyncType(Connection connection)
        {
            return ConnectionDefinitionService.IsSyncType(connection);
        }

        public static bool IsVPNType(Connection connection)
        {
            return ConnectionDefinitionService.IsVPNType(connection);
        }

        public static bool IsGroupType(Connection connection, bool includeFolder = true)
        {
            return ConnectionDefinitionService.IsGroupType(connection, includeFolder);
        }
        #endregion

        public static bool IsContactType(Connection connection)
        {
            return ConnectionDefinitionService.IsContactType(connection);
        }

        public static bool IsContactType(Connection connection, bool includeShortcut)
        {
            return ConnectionDefinitionService.IsContactType(connection);
        }

        public static bool IsCredentialType(Connection connection, bool includeShortcut = true)
        {
            return ConnectionDefinitionService.IsCredentialType(connection);
        }

        public static bool IsDataEntryType(Connection connection, bool includeShortcut)
        {
            return ConnectionDefinitionService.IsDataEntryType(connection);
        }

        public static bool IsDocumentType(Connection connection, bool includeShortcut = true)
        {
            return ConnectionDefinitionService.IsDocumentType(connection);
        }

        public static bool IsSessionType(Connection connection, bool includeShortcut)
        {
            return ConnectionDefinitionService.IsSessionType(connection, includeShortcut);
        }

        public static bool IsDataEntryType(Connection connection)
        {
            return ConnectionDefinitionService.IsDataEntryType(connection);
        }

        public static bool IsSessionScriptToolType(Connection connection, bool includeExternalTools = false)
        {
            return ConnectionDefinitionService.IsSessionScriptToolType(connection, includeExternalTools);
        }

        public static bool IsSessionType(Connection connection)
        {
            return ConnectionDefinitionService.IsSessionType(connection);
        }
    }
}
