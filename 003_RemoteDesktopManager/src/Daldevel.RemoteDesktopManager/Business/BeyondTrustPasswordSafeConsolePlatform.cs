namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A platform of a BeyondTrust Password Safe console and the session type it opens by default.
    /// </summary>
    public class BeyondTrustPasswordSafeConsolePlatform
    {
        public string DefaultSessionType { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
