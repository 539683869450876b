namespace Daldevel.RemoteDesktopManager.Business.WebAuthentication
{
    /// <summary>
    /// A user signed in to his Daldevel account: his tokens and his account private key, encrypted for the key pair of the sign-in.
    /// </summary>
    public class WebAuthenticationUser
    {
        #region Properties
        public string AccessToken { get; set; }

        public string PrivateKeyBase64Url { get; set; }

        public string RefreshToken { get; set; }

        public string Username { get; set; }
        #endregion
    }
}
