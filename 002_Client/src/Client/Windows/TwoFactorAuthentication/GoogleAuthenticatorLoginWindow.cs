/*
 * Login prompt asking for an account, a key typed into txtSecretKey, and whether to trust the
 * device. Key, Account and TrustThisDevice read and write the widgets directly, so callers prefill
 * them and read them back after Run. OK is tied to a non-empty Key through OnKeyChange, and
 * OnReveal toggles the key between masked and plain text.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.TwoFactorAuthentication
{
    public class GoogleAuthenticatorLoginWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Image imgGoogleAuthenticator;

        [Builder.Object]
        private readonly Image imgShowPassword;

        [Builder.Object]
        private readonly Entry txtAccount;

        [Builder.Object]
        private readonly Entry txtSecretKey;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRevealPassword;

        [Builder.Object]
        private readonly CheckButton chkTrustDevice;

        public GoogleAuthenticatorLoginWindow()
            : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/GoogleAuthenticatorLoginWindow.cs"))
        {
        }

        private GoogleAuthenticatorLoginWindow(Builder builder)
            : base(builder.GetRawOwnedObject("GoogleAuthenticatorLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Key
        {
            get => this.txtSecretKey.Text;
            set { this.txtSecretKey.Text = value; }
        }

        public string Account
        {
            get => this.txtAccount.Text;
            set { this.txtAccount.Text = value; }
        }

        public bool TrustThisDevice
        {
            get => this.chkTrustDevice.Active;
            set { this.chkTrustDevice.Active = value; }
        }
        
        private void OnKeyChange(object sender, System.EventArgs args)
        {
            // OK follows whether Key holds text, so an empty key cannot be confirmed through it.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.Key);
        }

        /// <summary>
        /// Starts false; each OnReveal flips it and sets the entry's Visibility, icon and tooltip
        /// to match.
        /// </summary>
        private bool isRevealed;

        private void OnReveal(object sender, System.EventArgs args)
        {
            // Revealing shows the key in plain text and switches the icon and tooltip to their
            // hide state; the second branch restores masking and the reveal icon and tooltip.
            if (!this.isRevealed)
            {
                this.isRevealed = true;
                this.txtSecretKey.Visibility = this.isRevealed;
                this.imgShowPassword.Pixbuf = ImageResources.RibbonViewPasswordSmall.ToPixbuf();
                this.butRevealPassword.TooltipText = UIResources.lblHidePassword;
                return;
            }

            this.isRevealed = false;
            this.txtSecretKey.Visibility = this.isRevealed;
            this.imgShowPassword.Pixbuf = ImageResources.RibbonViewSmall.ToPixbuf();
            this.butRevealPassword.TooltipText = UIResources.lblRevealPassword;
        }
    }
}
