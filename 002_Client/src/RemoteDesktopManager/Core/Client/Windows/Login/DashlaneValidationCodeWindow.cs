/*
 * Modal dialog asking for a DashlanePasscodeType code. The passcode type set at construction
 * decides the prompt text and whether the resend button is visible. The caller reads Token and
 * RememberMe after the dialog answers. Ok is enabled only while the code is non-blank, and resend
 * answers Reject so the caller can tell it apart from Ok.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Login
{
    public class DashlaneValidationCodeWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Button butOk;
        [Builder.Object]
        private readonly Button butResendCode;
        [Builder.Object]
        private readonly CheckButton chkRememberMe;
        [Builder.Object]
        private readonly Label lblMessage;
        [Builder.Object]
        private readonly Entry txtCode;
        private readonly DashlanePasscodeType passcodeType;

        public DashlaneValidationCodeWindow(DashlanePasscodeType passcodeType) : this(passcodeType,BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Login/DashlaneValidationCodeWindow.cs"))
        {
        }

        private DashlaneValidationCodeWindow(DashlanePasscodeType passcodeType, Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.passcodeType = passcodeType;

            // Resend shows only for the Email type; every other type gets the authenticator
            // prompt.
            this.butResendCode.Visible = this.passcodeType == DashlanePasscodeType.Email;
            this.lblMessage.Text = this.passcodeType == DashlanePasscodeType.Email ? 
                MsgResources.DashlaneEmailOnTheWay : 
                MsgResources.DashlaneGoogleAuthEnterCode;
        }

        public bool RememberMe
        {
            get { return this.chkRememberMe.Active; }
        }

        /// <summary>
        /// The private setter writes straight into the entry, which raises the text-changed handler
        /// and updates the Ok button.
        /// </summary>
        public string Token
        {
            get { return this.txtCode.Text; }
            private set { this.txtCode.Text = value; }
        }

        private void OnButPasswordGenerator(object sender, EventArgs args)
        {
            // A null or empty generator result keeps the existing token.
            string result = UIManager.ShowPasswordGenerator(true, null);
            this.Token = string.IsNullOrEmpty(result) ? this.Token : result;
        }

        private void OnButResend(object sender, EventArgs args)
        {
            // Reject is the resend signal; the caller must check for it to request a new code.
            this.Respond(ResponseType.Reject);
            this.Hide();
        }

        private void OnTxtCodeChanged(object sender, EventArgs args)
        {
            // Whitespace-only text counts as empty here.
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(this.Token);
        }
    }
}
