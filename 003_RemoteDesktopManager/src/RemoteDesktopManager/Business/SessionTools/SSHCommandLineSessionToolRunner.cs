/*
 * Runs a session tool's command line over SSH for a given session. A session that is already an
 * SSH shell script is reused and reopened with the tool's command. Any other session gets a new
 * dynamic SSH shell connection, built from its host and credentials plus the tool's settings. That
 * connection is then opened through the native SSH shell connector.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SSHCommandLineSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session)
        {
            if (session == null || sessionToolConnection == null)
            {
                return null;
            }

            Connection oExec;
            if (session.ConnectionType == ConnectionType.SSHShellScript)
            {
                // The session object itself is changed here, so it keeps the tool's silent mode
                // and command line afterwards.
                oExec = session;
                oExec.Terminal.SilentMode = sessionToolConnection.Terminal.SilentMode;
                oExec.CommandLine = sessionToolConnection.CommandLine;
                ConnectionService.OpenConnection(oExec);
            }
            else
            {
                oExec = ConnectionService.CreateConnectionDynamicInstance(ConnectionType.SSHShell);
                oExec.Tools.ConnectionType = SessionToolConnectionType.SSHShell;
                // A tool named Uptime run on Web01 produces the name "Uptime - Web01".
                oExec.Name = sessionToolConnection.Name + " - " + session.Name;
                oExec.Image = sessionToolConnection.Image;
                oExec.ImageName = sessionToolConnection.ImageName;
                oExec.Terminal.Host = ConnectionTypeService.GetHost(session);

                // Only SSH2 and Telnet/RLogin sessions supply a port, and only for them are the
                // tool's private key settings copied.
                if (session.ConnectionType == ConnectionType.SSH2 || session.ConnectionType == ConnectionType.TelnetRLogin)
                {
                    oExec.Terminal.HostPort = ConnectionTypeService.GetHostPort(session);
                    oExec.PrivateKeyConnectionID = sessionToolConnection.PrivateKeyConnectionID;
                    oExec.Terminal.PrivateKeyData = sessionToolConnection.Terminal.PrivateKeyData;
                    oExec.Terminal.PrivateKeyFileName = sessionToolConnection.Terminal.PrivateKeyFileName;
                    oExec.Terminal.PrivateKeyType = sessionToolConnection.Terminal.PrivateKeyType;
                    oExec.Terminal.PrivateKeyPassPhrase = sessionToolConnection.Terminal.PrivateKeyPassPhrase;
                    // Prompt for the passphrase only when the tool asks for it and has none
                    // stored.
                    oExec.Terminal.PrivateKeyPromptForPassPhrase = sessionToolConnection.Terminal.PrivateKeyPromptForPassPhrase && string.IsNullOrEmpty(sessionToolConnection.Terminal.PrivateKeyPassPhrase);
                }

                // Credentials come from the session, not the tool.
                oExec.Terminal.Username = ConnectionTypeService.GetHostUserName(session);
                oExec.Terminal.Password = ConnectionTypeService.GetHostPassword(session);
                oExec.Terminal.SilentMode = sessionToolConnection.Terminal.SilentMode;
                oExec.CommandLine = sessionToolConnection.CommandLine;
                ConnectorFactory.ConnectorForConnectionTypeDescriptor(new NativeSshShellConnectionTypeDescriptor()).Connect(oExec);
            }

            return null;
        }
    }
}
