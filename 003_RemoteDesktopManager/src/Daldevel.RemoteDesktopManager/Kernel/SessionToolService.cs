using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// What a session tool needs of the session that it runs on.
    /// </summary>
    public static class SessionToolService
    {
        #region Methods
        /// <summary>
        /// What runs the session tool on a session: a macro types its text into the session, a tool with a template opens
        /// the template on the session's host, an SSH command line tool runs its command line on the session's host.
        /// </summary>
        public static BaseSessionToolRunner CreateRunner(Connection sessionTool)
        {
            if (!IsMacroScriptTool(sessionTool))
            {
                return null;
            }

            if (IsMacro(sessionTool))
            {
                return new MacroSessionToolRunner();
            }

            if (!string.IsNullOrEmpty(sessionTool.Tools.TemplateID))
            {
                return new TemplateSessionToolRunner();
            }

            return sessionTool.Tools.ConnectionType == SessionToolConnectionType.SSHShell ? new SSHCommandLineSessionToolRunner() : null;
        }

        /// <summary>
        /// A macro: a session tool entry of the "Macro" sub-type.
        /// </summary>
        public static bool IsMacro(Connection connection)
        {
            return IsMacroScriptTool(connection) && string.Equals(connection.ConnectionSubType, "Macro", System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A macro or a script: a session tool entry of the "Macro" or "Script" sub-type.
        /// </summary>
        public static bool IsMacroOrScriptOnly(Connection connection)
        {
            return IsMacro(connection) || (IsMacroScriptTool(connection) && string.Equals(connection.ConnectionSubType, "Script", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Any session tool entry: a macro, a script or a tool run on a session.
        /// </summary>
        public static bool IsMacroScriptTool(Connection connection)
        {
            return connection != null && connection.ConnectionType == ConnectionType.Tools;
        }

        /// <summary>
        /// Puts the credentials that the session points to into the session; false when there is no session or its credentials can't be found.
        /// </summary>
        public static bool PrepareCredentials(Connection session)
        {
            if (session == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(session.CredentialConnectionID))
            {
                return true;
            }

            var credential = DataSourceService.DataSource?.GetConnections()
                .FirstOrDefault(c => string.Equals(c.ID.ToString(), session.CredentialConnectionID, StringComparison.OrdinalIgnoreCase));
            if (credential == null)
            {
                return false;
            }

            session.UserName = ConnectionTypeService.GetHostUserName(credential);
            session.Domain = ConnectionTypeService.GetHostDomain(credential);
            session.Password = ConnectionTypeService.GetHostPassword(credential);
            return true;
        }
        #endregion
    }
}
