/*
 * Modal dialog for changing the current user's password. The constructor wraps the old, new and
 * confirm fields in PasswordEntry controls with visibility toggles, and attaches a strength meter
 * to the new field. OnOk runs checks in a fixed order: empty password, old equal to new, then for
 * custom users the complexity template and the pwned-password policy, and finally the confirmation
 * match. Only after all of them pass does it call the data source, update the offline password
 * hash, save options and close with Ok. Any failure shows a message and returns, leaving the
 * dialog open.
 */
using System;
using System.Linq;
using System.Security;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Login
{
    public class ChangePasswordWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Button butCancel;
        /// <summary>
        /// These wrappers are not builder objects; the constructor creates them around the raw
        /// widgets.
        /// </summary>
        private readonly PasswordEntry txtOldPassword;
        private readonly PasswordEntry txtNewPassword;
        private readonly PasswordEntry txtConfirmPassword;
        /// <summary>
        /// When true, OnOk also applies the data source's custom-user complexity and pwned checks.
        /// </summary>
        private readonly bool isCustomUser;
        private readonly SecuritySubDataSource securitySubDataSource;
        /// <summary>
        /// May be null, since the public constructor defaults it, and is passed as-is to
        /// ChangePassword.
        /// </summary>
        private readonly UserEntity user;

        public ChangePasswordWindow(SecuritySubDataSource securitySubDataSource, bool isCustomUser, UserEntity user = null) :
            this(securitySubDataSource, isCustomUser, user, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Login/ChangePasswordWindow.cs"))
        {
        }

        private ChangePasswordWindow(SecuritySubDataSource securitySubDataSource, bool isCustomUser, UserEntity user, Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.securitySubDataSource = securitySubDataSource;
            this.user = user;
            this.isCustomUser = isCustomUser;

            // The visibility button wrapper is not kept; each PasswordEntry gets the same button
            // by looking it up again with GetObject.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowOldPassword"));
            this.txtOldPassword = new PasswordEntry(builder.GetRawOwnedObject("txtOldPassword"), builder.GetObject("butShowOldPassword") as Button);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowNewPassword"));
            this.txtNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtNewPassword"), builder.GetObject("butShowNewPassword") as Button);
            // The strength indicator watches the new-password entry only.
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtNewPassword);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowConfirmPassword"));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"), builder.GetObject("butShowConfirmPassword") as Button);
        }

        /// <summary>
        /// If able to cancel the password change
        /// </summary>
        public bool EnableCancelButton
        {
            // Write-only. It also toggles Deletable, so disabling cancel removes the window's
            // close option as well.
            set
            {
                this.butCancel.Sensitive = value;
                this.Deletable = value;
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            string message = null;

            // check for empty pass
            if (string.IsNullOrEmpty(this.txtNewPassword.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
                return;
            }

            // Compared as plain strings, so an empty old password still passes this check once the
            // new one is non-empty.
            if (this.txtOldPassword.Password == this.txtNewPassword.Password)
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsTheSameAsTheOldPasswordPleaseEnterADifferentPassword);
                return;
            }

            if (this.isCustomUser)
            {
                DataSourceSettings dss = ConnectionManager.DataSourceSettings;

                // With usage None the complexity block is skipped, but the pwned check below still
                // applies.
                if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    PasswordComplexity complexityRequired = new PasswordComplexity();

                    bool isInvalid = false;
                    // The flag starts false, and the error below fires only when it is still
                    // false, so a true result lets the password through. A usage value other than
                    // the two cases keeps it false and rejects the password.
                    switch (dss.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.PasswordTemplate:
                            // The template is found by matching its ID. If none matches, the flag
                            // is set to true and no complexity rule is applied.
                            PasswordConfiguration passwordConfig = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);

                            if (passwordConfig == null)
                            {
                                isInvalid = true;
                            }
                            else
                            {
                                complexityRequired = passwordConfig.ToComplexity();
                                isInvalid = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, complexityRequired);
                            }

                            break;
                        // The five minimums are copied from the data source settings into a fresh
                        // PasswordComplexity, overwriting its defaults.
                        case PasswordComplexityTemplateUsage.CustomRequirements:
                            complexityRequired.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                            complexityRequired.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                            complexityRequired.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                            complexityRequired.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                            complexityRequired.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;
                            isInvalid = PasswordComplexityManager.CheckPasswordComplexity(this.txtNewPassword.Password, complexityRequired);
                            break;
                    }

                    if (!isInvalid)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements);
                        return;
                    }
                }


                // This check runs only for UserRequired. Any result other than the three listed
                // cases falls through and is accepted.
                if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.UserRequired)
                {
                    PasswordPwnedResult result = PwnedManager.IsPasswordPwned(this.txtNewPassword.Password);
                    switch (result)
                    {
                        case PasswordPwnedResult.Pwned:
                            UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return;

                        // A failed lookup, local or remote, blocks the change rather than skipping
                        // the check.
                        case PasswordPwnedResult.CouldNotCheckLocal:
                        case PasswordPwnedResult.CouldNotCheckRemote:
                            UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                            return;
                    }
                }
            }

            // The confirmation is compared only after all policy checks, so policy errors are
            // reported before a mismatch.
            if (this.txtNewPassword.Password != this.txtConfirmPassword.Password)
            {
                UIManager.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
                return;
            }

            try
            {
                // Converted once and reused for the offline hash, so the server and the offline
                // store get the same value.
                SecureString newPassword = StringUtils.ToSecureString(this.txtNewPassword.Password);

                UIManager.ShowWaitProgress(MsgResources.ChangingPassword + @"...");

                // The inner finally hides the wait indicator on every path, including the early
                // return on failure and any exception.
                try
                {
                    if (!this.securitySubDataSource.ChangePassword(this.user, StringUtils.ToSecureString(this.txtOldPassword.Password), newPassword, ref message))
                    {
                        // A server-provided message takes priority; a null or empty one falls back
                        // to the generic text.
                        UIManager.ShowValidationMessage(string.IsNullOrEmpty(message)
                             ? MsgResources.UnableToChangeThePassword
                             : message);
                        return;
                    }

                    // The offline hash is updated only after ChangePassword reports success.
                    OfflineManager.SetOfflinePasswordHash(newPassword);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIManager.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
                return;
            }

            // Options are saved, the user is told, and then the dialog answers Ok and hides, in
            // that order.
            OptionManager.SaveOptions(false);

            UIManager.ShowMessage(MsgResources.YourNewPasswordIsNowActive);
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
