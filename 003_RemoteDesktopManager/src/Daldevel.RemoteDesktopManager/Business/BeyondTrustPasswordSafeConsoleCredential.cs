namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credential that a BeyondTrust Password Safe request released, and how the request stands.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleCredential
    {
        public string Credential { get; set; }

        public BeyondTrustPasswordSafeConsoleRequestStatus Status { get; set; }
    }
}
