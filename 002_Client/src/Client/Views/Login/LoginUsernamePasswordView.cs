using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for a username and password under the given title and icon; both are null unless the user confirms.
    /// </summary>
    public class LoginUsernamePasswordView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Image imgIcon;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPassword;

        private bool accepted;
        #endregion

        #region Constructors
        public LoginUsernamePasswordView(string title, Daldevel.Drawing.Image icon) : this(BuilderHelper.CreateBuilder(), title, icon)
        {
        }

        private LoginUsernamePasswordView(Builder builder, string title, Daldevel.Drawing.Image icon) : base(builder.GetRawOwnedObject("LoginUsernamePasswordView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }

            this.imgIcon.Pixbuf = icon.ToPixbuf();
            this.Response += this.OnResponse;
        }
        #endregion

        #region Properties
        public string Password => this.accepted ? this.txtPassword.Text : null;

        public string Username => this.accepted ? this.txtUsername.Text : null;
        #endregion

        #region Event Handlers
        private void OnResponse(object sender, ResponseArgs args)
        {
            this.accepted = args.ResponseId == ResponseType.Ok;
        }
        #endregion
    }
}
