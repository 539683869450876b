namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A one-time password code, the seconds it stays valid and how it was obtained.
    /// </summary>
    public class OtpResult
    {
        #region Properties
        public string Code { get; set; }

        public OTPInfo OTPInfo { get; set; }

        public int RemainingSeconds { get; set; }

        public OTPResultStatus Status { get; set; }
        #endregion
    }
}
