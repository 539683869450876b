using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Waits for the Google Drive sign-in of the user and gives the authorization token that it produced.
    /// </summary>
    public class WaitingForGoogleDriveWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtToken;
        #endregion

        #region Constructors
        public WaitingForGoogleDriveWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private WaitingForGoogleDriveWindow(Builder builder) : base(builder.GetRawOwnedObject("WaitingForGoogleDriveWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Response += this.OnResponse;
        }
        #endregion

        #region Properties
        public (string refreshToken, bool success) GoogleDriveAuthenticationResult { get; private set; }
        #endregion

        #region UI Events
        private void OnResponse(object sender, ResponseArgs args)
        {
            var token = this.txtToken.Text.Trim();

            this.GoogleDriveAuthenticationResult = args.ResponseId == ResponseType.Ok && token.Length > 0 ? (token, true) : (null, false);
        }
        #endregion
    }
}
