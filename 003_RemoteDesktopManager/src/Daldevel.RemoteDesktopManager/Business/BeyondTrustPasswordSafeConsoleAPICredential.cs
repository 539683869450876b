namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What signs in to a BeyondTrust Password Safe console: its host, the user that runs the calls and the application API key.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleAPICredential
    {
        public string ApplicationAPIKey { get; set; }

        public string Domain { get; set; }

        public string Host { get; set; }

        public string Password { get; set; }

        public string Username { get; set; }
    }
}
