using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SSH shell sessions that the program opens itself: their host and credentials are kept in the entry's terminal settings.
    /// </summary>
    public class NativeSshShellConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public NativeSshShellConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_SSHShell, ConnectionType.SSHShell, SvgNames.Ssh)
        {
            SupportCredentials = true;
            SupportPrivateKey = true;
            SupportEmbedded = true;
        }

        public override string GetHost(Connection connection)
        {
            return connection?.Terminal.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection?.Terminal.Domain;
        }

        public override string GetHostPassword(Connection connection, bool resolving = true)
        {
            return connection?.Terminal.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection?.Terminal.Username;
        }

        public override void SetHost(Connection connection, string host)
        {
            connection.Terminal.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.Terminal.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.Terminal.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.Terminal.Username = userName;
        }
    }
}
