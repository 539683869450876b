using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SolroTiark dashboard settings of an entry: the web service it reads the accounts from, how it logs in, and what the accounts may open.
    /// </summary>
    [Serializable]
    public class SolroTiarkDashboardConnection
    {
        #region Constants
        private const string DefaultVirtualDirectory = "PasswordVault";
        #endregion

        #region Properties
        public string AAMUserVaultSearchString { get; set; }

        public bool AllowConnectHost { get; set; }

        public bool AllowConnectPSM { get; set; }

        public bool AllowConnectPVWA { get; set; }

        public bool AskForReason { get; set; }

        public bool AskForTicket { get; set; }

        public SolroTiarkAuthenticationMode AuthenticationMode { get; set; }

        public string[] ComponentList { get; set; } = new string[0];

        public SolroTiarkDashboardAuthenticationMode DashboardAuthenticationMode { get; set; }

        public string Host { get; set; }

        public string Password { get; set; }

        public string PSMServerConnectionID { get; set; }

        public string PSMServerConnectionName { get; set; }

        public string SolroTiarkAAMConnectionID { get; set; }

        public bool SolroTiarkAppendRSASecurIDCodeToPassword { get; set; }

        public string SolroTiarkRSASecurIDConnectionID { get; set; }

        public string TicketingSystem { get; set; }

        public string Username { get; set; }

        public SolroTiarkApiVersion Version { get; set; }

        public string VirtualDirectory { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The virtual directory of the web service, its variables expanded; the default one when none is set.
        /// </summary>
        public string GetResolvedVirtualDirectory()
        {
            string directory = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(this.VirtualDirectory ?? string.Empty).Trim().Trim('/');
            return string.IsNullOrEmpty(directory) ? DefaultVirtualDirectory : directory;
        }
        #endregion
    }
}
