namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the vault is sent to open a PSM session on an account: the ticket and reason, the connection component and its parameters.
    /// </summary>
    public class SolroTiarkPSMConnectParameters
    {
        #region Properties
        public string ConnectionComponent { get; set; }

        public ConnectionParameters ConnectionParams { get; set; }

        public string Reason { get; set; }

        public int TicketID { get; set; }

        public string TicketingSystem { get; set; }
        #endregion

        #region Nested Types
        public class ConnectionParameters
        {
            public LogonDomain LogonDomain { get; set; }

            public PSMRemoteMachine PSMRemoteMachine { get; set; }
        }

        public class LogonDomain
        {
            public bool ShouldSave { get; set; }

            public string Value { get; set; }
        }

        public class PSMRemoteMachine
        {
            public bool ShouldSave { get; set; }

            public string Value { get; set; }
        }
        #endregion
    }
}
