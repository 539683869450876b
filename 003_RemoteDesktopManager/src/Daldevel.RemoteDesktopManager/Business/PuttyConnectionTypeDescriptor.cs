using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The terminal sessions of PuTTY entries: their host and credentials are kept in the entry's terminal settings.
    /// </summary>
    public class PuttyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        #region Constructors
        public PuttyConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_Putty, ConnectionType.Terminal, SvgNames.Ssh)
        {
            this.SupportCredentials = true;
            this.SupportPrivateKey = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Types the entry's after-connect commands into its session, each followed by Enter when the entry says so.
        /// </summary>
        public static void SendCommands(Connection connection)
        {
            TerminalConnection terminal = connection?.Terminal;

            if (terminal == null || terminal.AfterConnectMacros == null)
            {
                return;
            }

            foreach (string command in terminal.AfterConnectMacros)
            {
                string macro = terminal.AfterConnectMacroEnterAfterCommand ? command + "{ENTER}" : command;
                SendKeyService.Send(macro, 200, terminal.AfterConnectMacroDelay, connection, connection.AllowPasswordVariable);
            }
        }
        #endregion
    }
}
