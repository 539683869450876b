/*
 * Collects a new password twice and validates it before closing with Ok. The constructor wraps
 * builder widgets into PasswordEntry, visibility and strength controls, and links the strength
 * display to the new-password entry. OnOk checks, in order, that the password is not empty, then
 * for custom users the data source's complexity rule and pwned check, then that both entries
 * match. Any failure leaves the dialog open. ShowPasswordGenerator fills both entries, so a
 * generated password passes the match check.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using Client.Helpers;
using Gdk;

namespace Client.Windows
{
    public class ResetPasswordWindow : BaseModalDialog
	{
#pragma warning disable CS0649		
		[Gtk.Builder.Object] Gtk.Image imgTitle;
		[Gtk.Builder.Object] Gtk.Label lblTitle;
		[Gtk.Builder.Object] Gtk.Button butOk;

		/// <summary>
		/// Created in the constructor from raw builder objects, not by Autoconnect, which is why
		/// they can be readonly.
		/// </summary>
		readonly PasswordEntry txtNewPassword;
		readonly PasswordEntry txtConfirmPassword;
#pragma warning restore CS0649	
		private readonly bool isCustomUser;
		public ResetPasswordWindow(bool isCustomUser) : this(isCustomUser, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/ResetPasswordWindow.cs"))
        {			           
        }
		
        /// <summary>
        /// The root widget is looked up as "NewNameWindow", not "MainWidget".
        /// </summary>
        private ResetPasswordWindow(bool isCustomUser, Gtk.Builder builder) : base(builder.GetRawOwnedObject("NewNameWindow"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Both visibility buttons are built from raw builder objects and not stored; the
            // entries below look up the same buttons by name.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword"));
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword2"));

            txtNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtNewPassword"), builder.GetObject("butShowPassword") as Gtk.Button);
            txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), builder.GetObject("butShowPassword2") as Gtk.Button);
            // The strength control is tied to txtNewPassword, not to the confirmation entry.
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtNewPassword);
			this.isCustomUser = isCustomUser;
		}

        /// <summary>
        /// HeaderTitle and HeaderImage have setters only and write straight into the builder
        /// widgets.
        /// </summary>
        public string HeaderTitle
        {
			set
			{
				lblTitle.Text = value;
			}
        }

        public Pixbuf HeaderImage
        {
			set
            {
				imgTitle.Pixbuf = value;
			}
        }

		public string NewPassword
        {
			get
            {
				return txtNewPassword.Password;
            }
        }

		void OnOk(object sender, EventArgs args)
        {
			// Checked first, so an empty password is rejected before any complexity or pwned check
			// runs.
			if (String.IsNullOrEmpty(txtNewPassword.Password))
			{
				UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
				return;
			}

			// Only custom users get the data source's complexity and pwned checks; other users go
			// straight to the match check.
			if (isCustomUser)
            {
				var dataSourceSettings = ConnectionManager.DataSourceSettings;
				if (dataSourceSettings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
					// Starts as a default complexity; the Template case replaces it, and the other
					// cases fill in its minimums.
					var complexity = new PasswordComplexity();
					var isCompliant = false;
					switch (dataSourceSettings.CustomUserPasswordTemplateUsage)
					{
						case PasswordComplexityTemplateUsage.Template:
							{
								var template = dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dataSourceSettings.CustomUserPasswordTemplateID);
								// If no template has the configured ID, the password counts as
								// compliant.
								if (template != null)
								{
									complexity = template.ToComplexity();
									isCompliant = PasswordComplexityManager.CheckPasswordComplexity(txtNewPassword.Password, complexity);
								}
								else
                                {
									isCompliant = true;
                                }
								break;
							}
						case PasswordComplexityTemplateUsage.Custom:
							{
								complexity.MinimumLengthCount = dataSourceSettings.CustomUserPasswordMinimumLength;
								complexity.MinimumLowerCaseCount = dataSourceSettings.CustomUserPasswordMinimumLowercase;
								complexity.MinimumUpperCaseCount = dataSourceSettings.CustomUserPasswordMinimumUppercase;
								complexity.MinimumNumericCount = dataSourceSettings.CustomUserPasswordMinimumNumeric;
								complexity.MinimumSymbolCount = dataSourceSettings.CustomUserPasswordMinimumSymbols;
								isCompliant = PasswordComplexityManager.CheckPasswordComplexity(txtNewPassword.Password, complexity);
								break;
							}
						// For example, "Abcdef1!" meets every minimum: 8 characters and at least
						// one lowercase, uppercase, digit and symbol. "abcdef1!" fails because it
						// has no uppercase letter.
						case PasswordComplexityTemplateUsage.Strong8char:
							{
								complexity.MinimumLengthCount = 8;
								complexity.MinimumLowerCaseCount = 1;
								complexity.MinimumUpperCaseCount = 1;
								complexity.MinimumNumericCount = 1;
								complexity.MinimumSymbolCount = 1;
								isCompliant = PasswordComplexityManager.CheckPasswordComplexity(txtNewPassword.Password, complexity);
								break;
							}
					}
					// On failure this method shows no message of its own and returns, leaving the
					// dialog open.
					if (!isCompliant)
                    {
						return;
                    }
                }

				var passwordPwnedUsage = dataSourceSettings.CustomUserPasswordPwnedUsage;
				if (passwordPwnedUsage == PasswordPwnedUsage.Check)
				{
					var checkResult = PwnedManager.IsPasswordPwned(txtNewPassword.Password);
					if (checkResult == PasswordPwnedResult.Pwned)
                    {
						UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
						return;
                    }
					
					// Being unable to run the check also blocks the password; any other result
					// lets OnOk continue.
					if (checkResult == PasswordPwnedResult.Error || checkResult == PasswordPwnedResult.Exception)
                    {
						UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
						return;
					}
				}
			}

			// The match check comes last, so a mismatched pair still goes through the complexity
			// and pwned checks first.
			if (txtNewPassword.Password != txtConfirmPassword.Password)
			{
				UIManager.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
				return;
			}

			Respond(Gtk.ResponseType.Ok);
			Hide();
		}
		
		void ShowPasswordGenerator(object sender, EventArgs args)
        {
			var newPassword = UIManager.ShowPasswordGenerator(true);
			// An empty result from the generator leaves both entries as they were.
			txtNewPassword.Password = !String.IsNullOrEmpty(newPassword) ?  newPassword : txtNewPassword.Password;
			if (!String.IsNullOrEmpty(newPassword))
			{
				txtConfirmPassword.Password = newPassword;
			}
		}
	}
}
