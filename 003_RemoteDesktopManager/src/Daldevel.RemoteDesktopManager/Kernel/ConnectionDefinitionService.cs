using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// What kind of entry a connection is.
    /// </summary>
    public static class ConnectionDefinitionService
    {
        #region Properties
        /// <summary>
        /// The repository of the entries that belong to no other repository.
        /// </summary>
        public static System.Guid DefaultRepositoryID => System.Guid.Empty;
        #endregion

        #region Methods
        /// <summary>
        /// An application tool: an entry that starts a program on this machine.
        /// </summary>
        public static bool IsApplicationTool(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.ExternalTool;
        }

        public static bool IsPlaylistType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.PlayList;
        }

        public static bool IsSyncType(Connection connection)
        {
            return connection != null && (connection.ConnectionType == ConnectionType.Sync || connection.ConnectionType == ConnectionType.Synchronizer);
        }

        public static bool IsVPNType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.VPN;
        }

        public static bool IsGroupType(Connection connection, bool includeFolder = true)
        {
            if (connection == null)
            {
                return false;
            }

            return connection.ConnectionType == ConnectionType.Group
                || (includeFolder && connection.ConnectionType == ConnectionType.Folder);
        }
        #endregion

        public static bool IsContactType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Contact;
        }

        public static bool IsDataEntryType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.DataEntry;
        }

        public static bool IsCredentialType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Credential;
        }

        public static bool IsDocumentType(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Document;
        }

        /// <summary>
        /// Whether the entry is a session tool (a macro, script or tool run on a session); external tools too when asked.
        /// </summary>
        public static bool IsSessionScriptToolType(Connection connection, bool includeExternalTools = false)
        {
            if (connection == null)
            {
                return false;
            }

            return connection.ConnectionType == ConnectionType.Tools
                || (includeExternalTools && (connection.ConnectionType == ConnectionType.ExternalTool || connection.ConnectionType == ConnectionType.External));
        }

        /// <summary>
        /// Whether the entry opens a session: not a folder, credentials, data entry, document, contact, tool or other information entry.
        /// </summary>
        public static bool IsSessionType(Connection connection, bool includeShortcut = true)
        {
            if (connection == null || IsGroupType(connection) || (!includeShortcut && connection.ConnectionType == ConnectionType.Shortcut))
            {
                return false;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.None:
                case ConnectionType.Root:
                case ConnectionType.Credential:
                case ConnectionType.CredentialConnection:
                case ConnectionType.CredentialEntry:
                case ConnectionType.DataEntry:
                case ConnectionType.Document:
                case ConnectionType.Contact:
                case ConnectionType.Tools:
                case ConnectionType.MetaInformation:
                case ConnectionType.Sync:
                case ConnectionType.Synchronizer:
                case ConnectionType.PrivateKey:
                    return false;
                default:
                    return true;
            }
        }
    }
}
