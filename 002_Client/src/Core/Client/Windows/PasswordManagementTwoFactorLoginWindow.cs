/*
 * Asks for a two-factor validation code for password manager access. The constructor adds ": " and
 * the name of the method to the builder's header label and shows a matching header image.
 * OnValidationCodeChange enables the validate button only while the code entry is not empty.
 * Callers read ValidationCode and RememberDevice after the dialog returns.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using Daldevel.RemoteDesktopManager;

namespace Client.Windows
{
	public class PasswordManagementTwoFactorLoginWindow : BaseModalDialog
	{
        #pragma warning disable CS0649
		[Gtk.Builder.Object] Gtk.Image imgHeader;
		[Gtk.Builder.Object] Gtk.Label lblHeader;
		[Gtk.Builder.Object] Gtk.Entry txtValidationCode;
		[Gtk.Builder.Object] Gtk.CheckButton chkRememberThisDevice;
		[Gtk.Builder.Object] Gtk.Button butValidate;
		#pragma warning restore CS0649		
		
		/// <summary>
		/// mode may be null. rememberMeVisible decides whether the remember-device checkbox is
		/// shown.
		/// </summary>
		public PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible) : this(mode, rememberMeVisible, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/PasswordManagementTwoFactorLoginWindow.cs"))
		{
		}
		
		private PasswordManagementTwoFactorLoginWindow(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// Appends to the translated builder text, so the header reads as that text, a colon,
			// then the method name set below.
			lblHeader.Text += ": ";

            switch (mode)
            {
                case PasswordManagerAccessTwoFactorMode.GoogleAuthenticator:
					imgHeader.Pixbuf = ImageResources.DashboardGoogleAuthenticatorLarge.ToPixbuf();
					lblHeader.Text += UIResources.lblGoogleAuthenticator;
				break;
                case PasswordManagerAccessTwoFactorMode.YubiKey:
					imgHeader.Pixbuf = ImageResources.DashboardYubikeyLarge.ToPixbuf();
					lblHeader.Text += UIResources.lblYubiKey;
                    break;
                case PasswordManagerAccessTwoFactorMode.MicrosoftAuthenticator:
					imgHeader.Pixbuf = ImageResources.DashboardMicrosoftAuthenticatorLarge.ToPixbuf();
					lblHeader.Text += UIResources.lblMicrosoftAuthenticator;
					break;
                case PasswordManagerAccessTwoFactorMode.Duo:
					imgHeader.Pixbuf = ImageResources.DashboardDuoLarge.ToPixbuf();
					lblHeader.Text += UIResources.lblDuo;
					break;
                case PasswordManagerAccessTwoFactorMode.Email:
					imgHeader.Pixbuf = ImageResources.DashboardMailLarge.ToPixbuf();
					lblHeader.Text += UIResources.lblEmail;
					break;
                // A null mode, or any mode not listed above, gets no image and the generic code
                // label.
                default:
					imgHeader.Pixbuf = null;
					lblHeader.Text += UIResources.lblCode;
					break;
            }

			// Only visibility changes, so RememberDevice still reports the checkbox state when it
			// is hidden.
			chkRememberThisDevice.Visible = rememberMeVisible;
		}

		public string ValidationCode => txtValidationCode.Text;
		
		public bool RememberDevice => chkRememberThisDevice.Active;

        void OnValidationCodeChange(object sender, EventArgs args)
        {
			// Runs only when the text changes, so the button's state before the first keystroke
			// comes from the builder.
			butValidate.Sensitive = !string.IsNullOrEmpty(txtValidationCode.Text);
		}
	}
}
