namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// Where and how to sign in to a Secret Server.
    /// </summary>
    public class SecretServerConfiguration
    {
        public SecretServerConfiguration()
        {
        }

        public SecretServerConfiguration(string host, string username, string domain, System.Security.SecureString password, SecretServerTwoFactorMode twoFactorMode, bool alwaysAskPassword, bool useWindowsAuthentication)
        {
            this.Host = host;
            this.Username = username;
            this.Domain = domain;
            this.Password = password;
            this.TwoFactorMode = twoFactorMode;
            this.AlwaysAskPassword = alwaysAskPassword;
            this.UseWindowsAuthentication = useWindowsAuthentication;
        }

        public bool AlwaysAskPassword { get; set; }
        public string Domain { get; set; }
        public string Host { get; set; }
        public System.Security.SecureString Password { get; set; }
        public SecretServerTwoFactorMode TwoFactorMode { get; set; }
        public bool UseWindowsAuthentication { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// The user name, preceded by the domain (DOMAIN\\user) when asked and there is one.
        /// </summary>
        public string GetUsername(bool withDomain)
        {
            return withDomain && !string.IsNullOrEmpty(this.Domain) ? this.Domain + "\\" + this.Username : this.Username;
        }
    }
}
