using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the program was asked to open when it was started or called by a link (rdm://): the data source, the entries and the values that override theirs.
    /// </summary>
    public static class AutoOpenManager
    {
        #region Properties
        public static ProtocolHandlerAction Action { get; set; }

        public static bool Close { get; set; }

        /// <summary>
        /// Whether the program quits when the last session that it opened is closed.
        /// </summary>
        public static bool CloseOnDisconnnect { get; set; }

        public static Business.Connection Connection { get; set; }

        public static Guid[] ConnectionIDs { get; set; } = new Guid[0];

        public static string CredentialID { get; set; }

        public static string CustomField1 { get; set; }

        public static string CustomField2 { get; set; }

        public static string CustomField3 { get; set; }

        public static string CustomField4 { get; set; }

        public static string CustomField5 { get; set; }

        public static Guid DataSourceID { get; set; }

        public static string Department { get; set; }

        public static string Domain { get; set; }

        public static string DynamicCredentialID { get; set; }

        public static string Filter { get; set; }

        public static string HostName { get; set; }

        public static Business.Connection[] LinkedConnections { get; set; }

        public static SecureString Password { get; set; }

        public static Guid PlayListMacroConnectionID { get; set; }

        public static string PortText { get; set; }

        public static string RDGateway { get; set; }

        public static string Repository { get; set; }

        public static string TabPageText { get; set; }

        public static string TabTitle { get; set; }

        public static string TemplateID { get; set; }

        public static string UserName { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Carries out what was asked: opens the entry given and the entries named by their IDs, then forgets the request.
        /// </summary>
        public static void Process()
        {
            var connections = new List<Business.Connection>();
            if (Connection != null)
            {
                connections.Add(Connection);
            }

            if (ConnectionIDs != null && ConnectionIDs.Length > 0)
            {
                connections.AddRange(ConnectionService.Connections.Where(c => ConnectionIDs.Contains(c.ID) && !connections.Contains(c)));
            }

            if (Action == ProtocolHandlerAction.None || Action == ProtocolHandlerAction.Open || Action == ProtocolHandlerAction.Launch)
            {
                foreach (Business.Connection connection in connections)
                {
                    ConnectionService.OpenConnection(connection);
                }
            }
            else if (connections.Count > 0)
            {
                (UIService.FrmMain as IConnectionSource)?.SelectConnection(connections[0]);
            }

            Reset();
        }

        private static void Reset()
        {
            Action = ProtocolHandlerAction.None;
            Connection = null;
            ConnectionIDs = new Guid[0];
            LinkedConnections = null;
            PlayListMacroConnectionID = Guid.Empty;
        }
        #endregion
    }
}
