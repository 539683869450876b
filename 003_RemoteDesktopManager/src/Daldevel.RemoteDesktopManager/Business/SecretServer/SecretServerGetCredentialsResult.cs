namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The credential read from a secret of a Secret Server, or the error the server gave.
    /// </summary>
    public class SecretServerGetCredentialsResult
    {
        public string Domain { get; set; }

        public string ErrorMessage { get; set; }

        public string Password { get; set; }

        public string PrivateKey { get; set; }

        public string PrivateKeyPassword { get; set; }

        public string Username { get; set; }
    }
}
