using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of sessions, one descriptor each, and the host, credentials and private key of an entry as its kind reads them.
    /// </summary>
    public static class ConnectionTypeService
    {
        #region Members
        private static ConnectionTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static ConnectionTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<ConnectionTypeDescriptor>());
        #endregion

        #region Methods
        public static ConnectionTypeDescriptor Find(Connection connection)
        {
            return Descriptors.FirstOrDefault(d => d.ConnectionType == connection.ConnectionType);
        }

        /// <summary>
        /// Whether sessions of the kind can be shown full screen: those that the program can show embedded.
        /// </summary>
        public static bool SupportFullScreen(ConnectionType connectionType, string subType)
        {
            return Find(connectionType, subType)?.SupportEmbedded ?? false;
        }

        public static ConnectionTypeDescriptor Find(ConnectionType connectionType, string subType)
        {
            return DescriptorService.Find(Descriptors, (int)connectionType, subType) ?? Descriptors.FirstOrDefault(d => d.ConnectionType == connectionType);
        }

        /// <summary>
        /// The descriptor of the entry's kind; for a kind that opens no session and has no session descriptor, one that only names the kind.
        /// </summary>
        public static BaseConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            return Find(connection) ?? (ConnectionDefinitionService.IsSessionType(connection) ? null : new BaseConnectionTypeDescriptor(connection.ConnectionType));
        }

        public static string GetHost(Connection connection)
        {
            return Find(connection)?.GetHost(connection) ?? connection.Host;
        }

        public static CredentialInfo GetHostCredentialInfo(Connection connection, bool resolving = true)
        {
            return new CredentialInfo
            {
                Domain = GetHostDomain(connection, resolving),
                UserName = GetHostUserName(connection, resolving),
                Password = GetHostPassword(connection, resolving),
            };
        }

        public static string GetHostDomain(Connection connection, bool resolving = true)
        {
            return Find(connection)?.GetHostDomain(connection) ?? connection.Domain;
        }

        /// <summary>
        /// Whether opening the entry must ask for credentials: it has no user name and no credentials of its own.
        /// </summary>
        public static bool GetHostHasPromptForCredentials(Connection connection)
        {
            return string.IsNullOrEmpty(GetHostUserName(connection, false)) && connection.Credentials.CredentialType == CredentialResolverConnectionType.None;
        }

        /// <summary>
        /// The port of a terminal entry (SSH, Telnet); 0 for the default port of its protocol.
        /// </summary>
        public static int GetHostPort(Connection connection)
        {
            return connection.Terminal.HostPort;
        }

        public static string GetHostPassword(Connection connection, bool resolving = true)
        {
            return Find(connection)?.GetHostPassword(connection, resolving) ?? connection.Password;
        }

        public static string GetHostUserName(Connection connection, bool resolving = true)
        {
            return Find(connection)?.GetHostUserName(connection) ?? connection.UserName;
        }

        public static DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true)
        {
            var terminal = connection.Terminal;
            if (string.IsNullOrEmpty(terminal.PrivateKeyData) && string.IsNullOrEmpty(terminal.PrivateKeyFileName))
            {
                return null;
            }

            return new DataPrivateKey
            {
                Data = terminal.PrivateKeyData,
                FileName = terminal.PrivateKeyFileName,
                PassPhrase = terminal.PrivateKeyPassPhrase,
                PromptForPassPhrase = terminal.PrivateKeyPromptForPassPhrase,
                Type = terminal.PrivateKeyType,
            };
        }

        public static string GetTypeName(Connection connection)
        {
            return Find(connection)?.Name ?? LocalizationService.GetEnumText(connection.ConnectionType);
        }

        public static void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
        {
            var terminal = connection.Terminal;
            terminal.PrivateKeyData = privateKey?.Data;
            terminal.PrivateKeyFileName = privateKey?.FileName;
            terminal.PrivateKeyPassPhrase = privateKey?.PassPhrase;
            terminal.PrivateKeyPromptForPassPhrase = privateKey?.PromptForPassPhrase ?? false;
            terminal.PrivateKeyType = privateKey?.Type ?? default(PrivateKeyType);
        }

        /// <summary>
        /// Whether the program knows how to open entries of the type: a descriptor stands for it.
        /// </summary>
        /// <summary>
        /// Whether sessions of the type can be recorded: the sessions that the program draws itself (remote desktops and terminals).
        /// </summary>
        public static bool SupportSessionRecording(ConnectionType connectionType, string connectionSubType)
        {
            switch (connectionType)
            {
                case ConnectionType.RDPConfigured:
                case ConnectionType.VNC:
                case ConnectionType.Terminal:
                case ConnectionType.Telnet:
                case ConnectionType.Putty:
                case ConnectionType.NativeSshTunnel:
                    return true;
                default:
                    return false;
            }
        }

        public static bool SupportOpen(ConnectionType connectionType, string connectionSubType)
        {
            return Descriptors.Any(d => d.ConnectionType == connectionType);
        }

        public static bool SupportNavigateTo(Connection connection)
        {
            return !string.IsNullOrEmpty(GetHost(connection));
        }

        /// <summary>
        /// Whether a session of the type can reach its host through the SSH session it uses as VPN: the sessions that the program opens itself to a host port.
        /// </summary>
        public static bool SupportSecureGatewayUsage(ConnectionType connectionType, bool isExternal)
        {
            if (isExternal)
            {
                return false;
            }

            switch (connectionType)
            {
                case ConnectionType.RDPConfigured:
                case ConnectionType.VNC:
                case ConnectionType.SSHShell:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// How the closing of an embedded session of the type can be logged; no session type reports its closing yet.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogCloseEmbedded(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionLogCloseMode.None;
        }

        /// <summary>
        /// How the closing of an external session of the type can be logged: the program does not see external sessions close.
        /// </summary>
        public static ConnectionLogCloseMode SupportLogCloseExternal(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionLogCloseMode.None;
        }
        #endregion

        /// <summary>
        /// The root of the tree that shows the entry; entries all stand under the data source's root.
        /// </summary>
        public static ConnectionRootType GetConnectionRootType(Connection connection)
        {
            return ConnectionRootType.None;
        }

        /// <summary>
        /// Whether the program handles entries of this kind: a session type it has a descriptor for, or an information entry.
        /// </summary>
        public static bool IsSupported(Connection connection)
        {
            if (connection == null || connection.ConnectionType == ConnectionType.None)
            {
                return false;
            }

            return !ConnectionDefinitionService.IsSessionType(connection) || Find(connection) != null;
        }
    }
}
