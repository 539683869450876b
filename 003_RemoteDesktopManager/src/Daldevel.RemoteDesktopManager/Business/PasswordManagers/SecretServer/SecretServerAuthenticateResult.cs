using Daldevel.RemoteDesktopManager.SSWebService101;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// The token that a Secret Server gave on sign-in, or the errors it gave instead; kept with the credential that signed in.
    /// </summary>
    public class SecretServerAuthenticateResult
    {
        public SecretServerAuthenticateResult(AuthenticateResult result)
        {
            this.Errors = result?.Errors ?? new string[0];
            this.Token = result?.Token;
        }

        public string[] Errors { get; set; }

        public string Token { get; set; }
    }
}
