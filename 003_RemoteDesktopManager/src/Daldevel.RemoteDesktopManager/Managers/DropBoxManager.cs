namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Dropbox sign-in: the state sent with the authorization request and the access token that Dropbox gives back through the rdm:// link.
    /// </summary>
    public static class DropBoxManager
    {
        #region Properties
        public static string DropboxAccessToken { get; set; }

        public static string OAuth2State { get; set; }
        #endregion
    }
}
