namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password of a Passportal account, as the selection window lists it.
    /// </summary>
    public class PassPortalPassword
    {
        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public string CredentialName { get; set; }

        public string Description { get; set; }

        public string Id { get; set; }

        public string Username { get; set; }
    }
}
