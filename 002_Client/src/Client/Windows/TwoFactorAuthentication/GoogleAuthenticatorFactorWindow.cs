/*
 * Enrolment dialog for an authenticator-app factor. The constructor generates a fresh secret,
 * keeps it as RawKey, shows its base32 form and prefills the account from
 * GoogleAuthenticatorTwoFactorDescriptor.AccountName. The QR image is drawn only when a caller
 * invokes SetQRCodeImage. Validate accepts either a deferred setup, when that is allowed, or a
 * code the manager confirms against RawKey.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TwoFactorAuthentication
{
    public class GoogleAuthenticatorFactorWindow : TwoFactorWindow
    {
        [Builder.Object]
        private readonly Image imgGoogleAuthQR;

        [Builder.Object]
        private readonly Entry txtSecretKey;

        [Builder.Object]
        private readonly Entry txtAccount;

        [Builder.Object]
        private readonly Entry txtValidationCode;

        [Builder.Object]
        private readonly Button butValidate;

        [Builder.Object]
        private readonly CheckButton chkPreConfigured;

        public GoogleAuthenticatorFactorWindow(bool canConfigureLater = false)
            : this(canConfigureLater, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/GoogleAuthenticatorFactorWindow.cs"))
        {
        }

        private GoogleAuthenticatorFactorWindow(bool canConfigureLater, Builder builder)
            : base(canConfigureLater, builder.GetRawOwnedObject("GoogleAuthenticatorFactorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.AccountName = GoogleAuthenticatorTwoFactorDescriptor.AccountName;
            // RawKey has no setter, so each window validates against the one secret it displayed,
            // and every new window generates a new secret.
            this.RawKey = GoogleAuthenticatorManager.GenerateSecret();
            this.txtSecretKey.Text = GoogleAuthenticatorManager.GetBase32Secret(this.RawKey);
            this.chkPreConfigured.Visible = canConfigureLater;
            // When later configuration is allowed the button starts enabled; otherwise it waits
            // for OnChange to see a code.
            this.butValidate.Sensitive = canConfigureLater || !string.IsNullOrEmpty(this.ValidationCode);
        }

        public string AccountName
        {
            get
            {
                return this.txtAccount.Text;
            }

            set { this.txtAccount.Text = value; }
        }

        public string RawKey { get; }

        public string ValidationCode => this.txtValidationCode.Text;

        public void SetQRCodeImage()
        {
            // Reads AccountName at the time of the call, so later edits to the account entry do
            // not redraw the code. The returned bytes must be in an image format Gdk can load.
            byte[] data = GoogleAuthenticatorManager.GetQRCodeImage(ApplicationService.ApplicationName, this.AccountName, this.RawKey);
            this.imgGoogleAuthQR.Pixbuf = new Gdk.Pixbuf(data);
        }

        private void OnValidate(object sender, System.EventArgs args)
        {
            // The checkbox is visible only when canConfigureLater was passed. Ticking it sets
            // CanConfigureLater and accepts without checking any code.
            if (this.chkPreConfigured.Visible && this.chkPreConfigured.Active)
            {
                this.CanConfigureLater = true;
                this.Respond(ResponseType.Accept);
                this.Hide();
                return;
            }

            // A rejected code shows an error and leaves the dialog open for another try.
            if (!GoogleAuthenticatorManager.IsValid(this.RawKey, this.ValidationCode, 1))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToValidateYourEmailAuthenticator);
                return;
            }
            
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnChange(object sender, System.EventArgs args)
        {
            this.butValidate.Sensitive = !string.IsNullOrEmpty(this.ValidationCode) || this.chkPreConfigured.Active;
        }
    }
}
