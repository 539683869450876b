namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerCredential
    {
        public SecretServerAuthenticateResult AuthenticateResult { get; set; }

        public string Domain { get; set; }

        public string Organization { get; set; }

        public string Password { get; set; }

        public string RadiusPassword { get; set; }

        public string UserName { get; set; }
    }
}
