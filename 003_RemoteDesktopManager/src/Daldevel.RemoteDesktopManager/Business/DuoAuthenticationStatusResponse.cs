namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Duo's answer when an asynchronous authentication is polled.
    /// </summary>
    public class DuoAuthenticationStatusResponse
    {
        #region Properties
        public DuoAuthenticationStatusAttempt AuthenticationStatusAttempt { get; set; }

        public DuoAuthenticationStatus AuthenticationStatusResult { get; set; }
        #endregion
    }
}
