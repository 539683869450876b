/*
 * Setup dialog for entering a Yubikey value. The Save button is shown only when the window was
 * created with canConfigureLater, which the parameterless constructor does not pass. OnChange
 * enables Save for a non-empty key or a ticked pre-configured box. OnSave checks the key with
 * YubikeyManager unless deferred setup applies, then accepts and hides.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TwoFactorAuthentication
{
    public class YubikeyFactorWindow : TwoFactorWindow
    {
        [Builder.Object]
        private readonly Image imgYubikeyFactor;

        [Builder.Object]
        private readonly Entry txtYubikey;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butSave;

        [Builder.Object]
        private readonly CheckButton chkPreConfigured;

        public YubikeyFactorWindow()
            : this(false, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/YubikeyFactorWindow.cs"))
        {
        }

        public YubikeyFactorWindow(bool canConfigureLater)
            : this(canConfigureLater, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/YubikeyFactorWindow.cs"))
        {
        }

        private YubikeyFactorWindow(bool canConfigureLater, Builder builder)
            : base(canConfigureLater, builder.GetRawOwnedObject("YubikeyFactorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.butSave.Visible = canConfigureLater;
        }

        /// <summary>
        /// Reads and writes the entry directly, so callers can prefill it and read the result after
        /// Run returns Accept.
        /// </summary>
        public string Yubikey
        {
            get { return this.txtYubikey.Text; }
            set { this.txtYubikey.Text = value; }
        }

        private void OnChange(object sender, System.EventArgs args)
        {
            this.butSave.Sensitive = !string.IsNullOrEmpty(this.txtYubikey.Text) || this.chkPreConfigured.Active;
        }

        private void OnSave(object sender, System.EventArgs args)
        {
            // Validation is skipped whenever the pre-configured box is visible and
            // CanConfigureLater is true. Otherwise an invalid key shows an error and keeps the
            // dialog open.
            if (chkPreConfigured.Visible && CanConfigureLater)
            {
                // It's fine to be preconfigured
            }
            else if (!YubikeyManager.ValidateKey(this.Yubikey))
            {
                UIManager.ShowErrorMessage(MsgResources.YubikeyIsInvalid);
                return;
            }

            this.Respond(ResponseType.Accept);
            this.Hide();
        }
    }
}
