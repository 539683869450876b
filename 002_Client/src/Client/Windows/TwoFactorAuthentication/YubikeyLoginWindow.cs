/*
 * Login prompt for a Yubikey value with a trust-this-device option. Yubikey and TrustThisDevice
 * pass straight through to the widgets, so callers prefill and read them around Run. OK is enabled
 * only while the entry holds text. OnOk responds Ok and OnCancel responds Cancel, each then hiding
 * the dialog, so callers compare against ResponseType.Ok rather than Accept.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.TwoFactorAuthentication
{
    public class YubikeyLoginWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Image imgYubikeyFactor;

        [Builder.Object]
        private readonly Image imgShowPassword;

        [Builder.Object]
        private readonly Entry txtYubikey;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRevealPassword;

        [Builder.Object]
        private readonly CheckButton chkTrustDevice;

        public YubikeyLoginWindow()
            : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/YubikeyLoginWindow.cs"))
        {
        }

        private YubikeyLoginWindow(Builder builder)
            : base(builder.GetRawOwnedObject("YubikeyLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Yubikey
        {
            get { return this.txtYubikey.Text; }
            set { this.txtYubikey.Text = value; }
        }

        public bool TrustThisDevice
        {
            get => this.chkTrustDevice.Active;
            set { this.chkTrustDevice.Active = value; }
        }
        
        private void OnYubikeyChange(object sender, System.EventArgs args)
        {
            // OK follows whether the entry is empty, so an empty value cannot be confirmed through
            // it.
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.Yubikey);
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            // Hide after Respond leaves the widget alive, so the caller can still read Yubikey and
            // TrustThisDevice before destroying it.
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        /// <summary>
        /// Tracks txtYubikey.Visibility; it starts false and each OnReveal flips it.
        /// </summary>
        private bool isRevealed;

        private void OnReveal(object sender, System.EventArgs args)
        {
            // Revealing shows the value in plain text and swaps the icon and tooltip to their hide
            // state; the other branch restores masking and the reveal icon and tooltip.
            if (!this.isRevealed)
            {
                this.isRevealed = true;
                this.txtYubikey.Visibility = this.isRevealed;
                this.imgShowPassword.Pixbuf = ImageResources.RibbonViewPasswordSmall.ToPixbuf();
                this.butRevealPassword.TooltipText = UIResources.lblHidePassword;
                return;
            }

            this.isRevealed = false;
            this.txtYubikey.Visibility = this.isRevealed;
            this.imgShowPassword.Pixbuf = ImageResources.RibbonViewSmall.ToPixbuf();
            this.butRevealPassword.TooltipText = UIResources.lblRevealPassword;
        }
    }
}
