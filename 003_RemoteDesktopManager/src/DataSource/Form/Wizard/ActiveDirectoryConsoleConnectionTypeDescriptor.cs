/*
 * Describes the Active Directory console connection type and maps the generic host, domain, user
 * name and password accessors onto the connection's ActiveDirectoryConsole settings. The
 * constructor declares which features the type supports, and takes host repository support from
 * HostTypeManager when the descriptor is built. GetHost and SetHost accept a null connection; the
 * other accessors dereference it directly, so callers must pass one.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActiveDirectoryConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ActiveDirectoryConsoleConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_ADConsole, ConnectionType.ActiveDirectory, SvgNames.ActiveDirectoryConsole)
        {
            SupportConnectionOverrides = true;
            SupportConnectionOverrides = true;
            SupportCredentialRepository = true;
            SupportCredentials = true;
            SupportEmbedded = true;
            SupportExternal = false;
            // Read once here, so a later change in HostTypeManager.IsRepositorySupported does not
            // reach an existing descriptor.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        /// <summary>
        /// Extra search terms for this type; a new array is built on every read, so a caller that
        /// edits it affects no other caller.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new[]
                {
                    "AD",
                    "MICROSOFT"
                };
            }
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.ActiveDirectoryConsole.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.ActiveDirectoryConsole.Domain;
        }

        /// <summary>
        /// The resolving flag is not consulted; the stored password is returned as is.
        /// </summary>
        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return connection.ActiveDirectoryConsole.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.ActiveDirectoryConsole.UserName;
        }

        /// <summary>
        /// The host also serves as this type's parameter value.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return connection.ActiveDirectoryConsole.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.ActiveDirectoryConsole.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.ActiveDirectoryConsole.Domain = domain;
        }

        /// <summary>
        /// Reports success after storing the password.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.ActiveDirectoryConsole.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.ActiveDirectoryConsole.UserName = userName;
        }
    }
}
