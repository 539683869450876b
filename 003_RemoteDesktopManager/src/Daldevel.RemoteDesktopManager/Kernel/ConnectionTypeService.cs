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

        public static BaseConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            return Find(connection);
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

        public static bool SupportNavigateTo(Connection connection)
        {
            return !string.IsNullOrEmpty(GetHost(connection));
        }
        #endregion
    }
}
