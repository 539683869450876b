namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The ticket and reason that the user gives to open an account of the vault.
    /// </summary>
    public class SolroTiarkConnectionOptions
    {
        #region Constructors
        public SolroTiarkConnectionOptions(int ticketNumber, string ticketingSystem, string reason)
        {
            this.TicketNumber = ticketNumber;
            this.TicketingSystem = ticketingSystem;
            this.Reason = reason;
        }
        #endregion

        #region Properties
        public string Reason { get; private set; }

        public string TicketingSystem { get; private set; }

        public int TicketNumber { get; private set; }
        #endregion
    }
}
