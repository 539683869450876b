using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Signs in to Dropbox in the web browser and gives the access token that Dropbox sends back through the rdm:// link, or that the user pastes.
    /// </summary>
    public class DropboxValidationView : Client.Windows.BaseModalDialog
    {
        #region Constants
        private const string AUTHORIZE_URL = "https://www.dropbox.com/oauth2/authorize?response_type=token&client_id={0}&redirect_uri={1}&state={2}";
        private const string REDIRECT_URI = "rdm://dropboxlogin";
        #endregion

        #region Variables
        [Builder.Object] private readonly Entry txtToken;

        private readonly string appKey;
        private uint timeoutId;
        #endregion

        #region Constructors
        public DropboxValidationView(string appKey) : this(BuilderHelper.CreateBuilder(), appKey)
        {
        }

        private DropboxValidationView(Builder builder, string appKey) : base(builder.GetRawOwnedObject("DropboxValidationView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.appKey = appKey;
            this.Response += this.OnResponse;
            DropBoxManager.DropboxAccessToken = null;
            this.timeoutId = GLib.Timeout.Add(500, this.OnTokenTimeout);
        }
        #endregion

        #region Properties
        public string Token { get; private set; }
        #endregion

        #region Event Handlers
        private void OnBtnOpenDropboxClicked(object sender, EventArgs e)
        {
            DropBoxManager.OAuth2State = Guid.NewGuid().ToString("N");
            WebBrowserManager.OpenBrowser(string.Format(AUTHORIZE_URL, Uri.EscapeDataString(this.appKey ?? string.Empty), Uri.EscapeDataString(REDIRECT_URI), DropBoxManager.OAuth2State));
        }

        private void OnBtnOkClicked(object sender, EventArgs e)
        {
            string token = this.txtToken.Text?.Trim();

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            this.Accept(token);
        }

        private void OnResponse(object sender, ResponseArgs args)
        {
            if (this.timeoutId != 0)
            {
                GLib.Source.Remove(this.timeoutId);
                this.timeoutId = 0;
            }
        }

        private bool OnTokenTimeout()
        {
            if (string.IsNullOrEmpty(DropBoxManager.DropboxAccessToken))
            {
                return true;
            }

            this.timeoutId = 0;
            this.Accept(DropBoxManager.DropboxAccessToken);
            return false;
        }
        #endregion

        #region Methods
        private void Accept(string token)
        {
            this.Token = token;
            this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
