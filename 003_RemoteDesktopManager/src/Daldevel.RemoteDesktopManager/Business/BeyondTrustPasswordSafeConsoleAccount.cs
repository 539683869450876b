namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A managed account of a BeyondTrust Password Safe console, with its system, platform and latest request.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleAccount
    {
        public string Account { get; set; }

        public string AccountID { get; set; }

        public string DefaultAccessType { get; set; }

        public int DefaultReleaseDuration { get; set; }

        public string Domain { get; set; }

        public bool ISA { get; set; }

        public string Platform { get; set; }

        public int Port { get; set; }

        public string RequestAccessType { get; set; }

        public string RequestId { get; set; }

        public string RequestStatus { get; set; }

        public string System { get; set; }

        public string SystemID { get; set; }
    }
}
