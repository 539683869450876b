namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Duo's answer to an authentication: the result, or the transaction to poll when it runs asynchronously.
    /// </summary>
    public class DuoAuthenticationResponse
    {
        #region Properties
        public DuoAuthenticationStatus AuthenticationStatus { get; set; }

        public string TxID { get; set; }
        #endregion
    }
}
