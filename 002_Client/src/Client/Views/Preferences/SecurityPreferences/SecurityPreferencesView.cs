/*
 * Shows the security preference page. It sets how the application is locked (no password, computer
 * password, or a custom application password with its iteration count). It also covers idle and
 * minimize auto-lock, the offline security mode, a key-based and an authenticator-app second
 * factor, and the license information toggle. LoadSettings copies the options and lock state into
 * the widgets and keeps the original iteration count, key and secret for later comparison. Signal
 * handlers record user edits in flags such as ApplicationPasswordChanged. Save first checks the
 * password fields through IsValid, then applies the lock mode and the other settings, and may open
 * the authenticator setup dialog when no secret is known.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.SecurityPreferences
{
    public class SecurityPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.ObjectAttribute] private readonly SpinButton sbIdleDelay;

        [Builder.ObjectAttribute] private readonly Box boxIdleDelay;

        [Builder.ObjectAttribute] private readonly Box boxYubiKey;

        [Builder.ObjectAttribute] private readonly Button butAdvancedApplicationPasswordOptions;
        [Builder.ObjectAttribute] private readonly CheckButton chkApplicationPasswordEncrypt;
        [Builder.ObjectAttribute] private readonly CheckButton chkLockWhenIdle;

        [Builder.ObjectAttribute] private readonly CheckButton chkLockWhenMinimized;

        [Builder.ObjectAttribute] private readonly CheckButton chkPromptForOfflineAccess;
        [Builder.ObjectAttribute] private readonly CheckButton chkRequiredYubikeyAuthentication;
        [Builder.ObjectAttribute] private readonly CheckButton chkRequiredGoogleAuthenticator;
        [Builder.ObjectAttribute] private readonly Grid gridApplicationPassword;

        [Builder.ObjectAttribute] private readonly Grid gridEnhancedSecurity;
        [Builder.ObjectAttribute] private readonly Grid gridGoogle;

        [Builder.ObjectAttribute] private readonly Image imgWarning;
        [Builder.ObjectAttribute] private readonly RadioButton rbDefaultSecurity;

        [Builder.ObjectAttribute] private readonly RadioButton rbEnhancedSecurity;

        [Builder.ObjectAttribute] private readonly RadioButton rbNoPassword;

        [Builder.ObjectAttribute] private readonly RadioButton rbPasswordComputer;

        [Builder.ObjectAttribute] private readonly RadioButton rbPasswordApplication;

        [Builder.ObjectAttribute] private readonly Entry txtConfirmPassword;

        [Builder.ObjectAttribute] private readonly Entry txtNewPassword;
        [Builder.ObjectAttribute] private readonly Entry txtOfflineConfirmPassword;
        [Builder.ObjectAttribute] private readonly Entry txtOfflineNewPassword;
        [Builder.ObjectAttribute] private readonly Entry txtOverrideAccountName;
        [Builder.ObjectAttribute] private readonly CheckButton chkHideLocalLicenseRegistrationInformation;

        /// <summary>
        /// Wraps the builder's txtYubikey object by hand rather than through Autoconnect, so it is
        /// created in the constructor.
        /// </summary>
        private readonly PasswordEntry txtYubikey;
        /// <summary>
        /// True when the custom application password was the saved lock mode at load, and cleared
        /// by OnApplicationPassword. IsValid uses it to accept an empty new password when the
        /// existing one is kept.
        /// </summary>
        private bool isApplicationPasswordCustomCheckedOriginalValue;

        public SecurityPreferencesView() : this(BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/SecurityPreferences/SecurityPreferencesView.cs"))
        {
        }

        private SecurityPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("SecurityPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Name = "securityPreferences";
            Title = UIResources.lblSecurity;

            txtYubikey = new PasswordEntry(builder.GetRawOwnedObject("txtYubikey"));

            imgWarning.TooltipText = UIResources.lblTheSpaceCharacterIsNotSupported + ". " + UIResources.lblIfYouChangeTheAccountNameYouWillHaveToReconfigureGoogleAuthenticator + ".";
            imgWarning.Pixbuf = ImageResources.WarningSmall.ToPixbuf();

            LoadSettings();
        }

        /// <summary>
        /// Set by OnPasswordChanged; when true, Save stores the typed password in place of the
        /// current one.
        /// </summary>
        private bool ApplicationPasswordChanged { get; set; }
        /// <summary>
        /// Holds the authenticator secret from load or setup. Clearing it on an account-name change
        /// makes Save run the setup dialog again.
        /// </summary>
        private string GoogleAuthenticatorSecret { get; set; }
        /// <summary>
        /// Key as loaded. Save validates and stores the entry's key only when it differs from this.
        /// </summary>
        private string Yubikey { get; set; }

        OfflineSecurity CurrentSecurityMode
        {
            get { return rbEnhancedSecurity.Active ? OfflineSecurity.Enhanced : OfflineSecurity.Default; }
        }

        /// <summary>
        /// False while LoadSettings fills the widgets, so OnEnhancedSecurity does not count those
        /// toggles as user changes.
        /// </summary>
        private bool Initialized { get; set; }

        /// <summary>
        /// Iteration count that Save uses. It starts from the stored encryption info and can be
        /// changed through the advanced options dialog.
        /// </summary>
        private int Iterations { get; set; }

        private bool OfflineSecurityChanged { get; set; }

        /// <summary>
        /// Count at load time. When the password is unchanged but Iterations differs from this,
        /// Save encrypts again with the new count.
        /// </summary>
        private int OldIterationCount { get; set; }

        public bool Save()
        {
            // Nothing is written when the password fields fail validation.
            if (!IsValid())
            {
                return false;
            }

            if (rbPasswordApplication.Active)
            {
                if (ApplicationPasswordChanged)
                {
                    // User has typed a new password, use it instead and no matter the iterations count
                    LockService.ClearApplicationLogon();
                    OptionManager.Options.ApplicationPasswordEncrypt = chkApplicationPasswordEncrypt.Active;
                    LockService.SaveApplicationLogon(txtNewPassword.Text, Iterations);
                }
                else if (Iterations != OldIterationCount)
                {
                    // Encrypt passphrases with new iterations count
                    UnsafeAdvancedEncryptionManager.GenerateEncryptionInfo(OptionManager.Options.ApplicationPassword.FromSecureString(), Iterations);
                    // New encryption info is generated from the current password and the new count
                    // before the passphrase files are encrypted again.
                    BusinessManager.SecurityProviderService.EncryptPassphraseFiles(true);
                }
            }
            else if (rbPasswordComputer.Active)
            {
                // Computer-password mode removes the application password and stores only a flag.
                LockService.ClearApplicationLogon();
                LockService.SaveIntegratedFlag();
            }
            else
            {
                // No-password mode removes any stored logon.
                LockService.ClearApplicationLogon();
            }

            OptionManager.Options.AutoLockOnMinimize = chkLockWhenMinimized.Active;
            OptionManager.Options.AutoLockOnIdle = chkLockWhenIdle.Active;
            OptionManager.Options.AutoLockTimeOut = sbIdleDelay.ValueAsInt;

            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = txtOverrideAccountName.Text;

            // The hide flag is only ever turned on here, never off. The token is read, changed and
            // assigned back to the options property.
            if (chkHideLocalLicenseRegistrationInformation.Active && !OptionManager.Options.LocalLicenseToken.HideLicenseInformation)
            {
                var token = OptionManager.Options.LocalLicenseToken;
                token.HideLicenseInformation = chkHideLocalLicenseRegistrationInformation.Active;
                OptionManager.Options.LocalLicenseToken = token;
            }

            // Only a key different from the loaded one is validated and stored; an invalid key
            // shows an error and makes Save return false.
            if (this.chkRequiredYubikeyAuthentication.Active)
            {
                // ReSharper disable once PossibleNullReferenceException
                if (this.txtYubikey.Password != this.Yubikey)
                {
                    if (!YubikeyManager.ValidateKey(txtYubikey.Password))
                    {
                        UIManager.ShowErrorMessage(MsgResources.YubikeyIsInvalid);
                        return false;
                    }

                    LockService.Yubikey = txtYubikey.Password;
                }
            }
            else
            {
                LockService.Yubikey = string.Empty;
            }

            if (this.chkRequiredGoogleAuthenticator.Active)
            {
                // With no known secret the setup dialog runs now. If it is cancelled, the stored
                // authenticator key is cleared.
                if (string.IsNullOrEmpty(this.GoogleAuthenticatorSecret))
                {
                    if (this.SetGoogleAuthenticatorSecret())
                    {
                        LockService.GoogleAuthenticatorKey = this.GoogleAuthenticatorSecret;
                    }
                    else
                    {
                        LockService.GoogleAuthenticatorKey = string.Empty;
                    }
                }
                else
                {
                    LockService.GoogleAuthenticatorKey = this.GoogleAuthenticatorSecret;
                }
            }
            else
            {
                LockService.GoogleAuthenticatorKey = string.Empty;
            }

            return true;
        }

        private void LoadSettings()
        {
            // Read the iteration count
            Iterations = GetIterationCount(OptionManager.Options.EncryptionInfo);
            // Kept so Save can detect an iteration count change.
            OldIterationCount = Iterations;

            chkLockWhenMinimized.Active = OptionManager.Options.AutoLockOnMinimize;
            chkLockWhenIdle.Active = OptionManager.Options.AutoLockOnIdle;
            sbIdleDelay.Value = OptionManager.Options.AutoLockTimeOut;

            // Both checks true select computer-password mode, and application-password support
            // alone selects the custom password. Otherwise no radio button is set here.
            // rbPasswordApplication is activated before the original-value flag is set, so a
            // toggle handler run by that activation cannot clear it.
            if (LockService.CanLockWithApplicationPassword)
            {
                if (LockService.CanLockWithWindowsPassword)
                {
                    rbPasswordComputer.Active = true;
                }
                else
                {
                    rbPasswordApplication.Active = true;
                    isApplicationPasswordCustomCheckedOriginalValue = true;
                    chkApplicationPasswordEncrypt.Active = OptionManager.Options.ApplicationPasswordEncrypt;
                }
            }

            if (OptionManager.Options.OfflineSecurity == OfflineSecurity.Enhanced)
            {
                rbEnhancedSecurity.Active = true;
                chkPromptForOfflineAccess.Active = OptionManager.Options.PromptForOfflineAccess;
            }

            chkRequiredYubikeyAuthentication.Active = LockService.CanLockWithYubikey;
            txtYubikey.Password = LockService.Yubikey;
            // The entry and this property start equal, so Save sees a key change only after the
            // user edits the entry.
            Yubikey = LockService.Yubikey;

            chkRequiredGoogleAuthenticator.Active = LockService.CanLockWithGoogleAuthenticator;
            GoogleAuthenticatorSecret = LockService.GoogleAuthenticatorKey;

            txtOverrideAccountName.Text = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            // Connected after the text is loaded, so filling the field does not clear the loaded
            // secret.
            txtOverrideAccountName.Changed += OnOverrideAccountNameChanged;

            chkHideLocalLicenseRegistrationInformation.Visible = RegistrationManager.IsEnterpriseEdition;
            if (OptionManager.Options.LocalLicenseToken.HideLicenseInformation)
            {
                chkHideLocalLicenseRegistrationInformation.Active = OptionManager.Options.LocalLicenseToken.HideLicenseInformation;
                chkHideLocalLicenseRegistrationInformation.Sensitive = false; // Always on once you activated it
            }


            // From here on, OnEnhancedSecurity records toggles as user changes.
            Initialized = true;
        }

        /// <summary>
        /// Null or empty info yields 1000. Otherwise the base64 data is decoded, the first byte is
        /// skipped, and the next four bytes become an Int32 in machine byte order. For example,
        /// bytes 01 E8 03 00 00 give 1000 on a little-endian machine.
        /// </summary>
        private static int GetIterationCount(string encryptionInfo)
        {
            if (string.IsNullOrEmpty(encryptionInfo))
            {
                // Default iteration count
                return 1000;
            }

            using (var stream = new System.IO.MemoryStream(Convert.FromBase64String(encryptionInfo)))
            {
                // Ignore the iteration mode
                stream.ReadByte();

                // Iteration count consists of 4 bytes (int32)
                var intBytes = new byte[4];
                stream.Read(intBytes, 0, intBytes.Length);

                // We really expect an Int32
                return BitConverter.ToInt32(intBytes, 0);
            }
        }

        private bool IsValid()
        {
            // A custom password with an empty new-password entry is refused unless the existing
            // password is kept unchanged. That requires the custom password to have been the saved
            // mode, the entry never edited, and the encrypt flag unchanged.
            if (rbPasswordApplication.Active && string.IsNullOrEmpty(txtNewPassword.Text))
            {
                // Make sure the user still wants to keep the same application password (in case the user wants to use advanced option only)
                // or increase the count from the password generator
                if (this.ApplicationPasswordChanged ||
                    !this.isApplicationPasswordCustomCheckedOriginalValue ||
                    this.chkApplicationPasswordEncrypt.Active != OptionManager.Options.ApplicationPasswordEncrypt)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordIsRequired);
                    return false;
                }
            }

            // A non-empty new password must match the confirmation exactly.
            if (rbPasswordApplication.Active && !string.IsNullOrEmpty(txtNewPassword.Text) && txtConfirmPassword.Text != txtNewPassword.Text)
            {
                UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordDoesNotMatch);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only an Accept response stores the dialog's raw key and returns true. The finally block
        /// destroys the window on every path.
        /// </summary>
        private bool SetGoogleAuthenticatorSecret()
        {
            var window = new GoogleAuthenticatorFactorWindow(false);
            window.SetQRCodeImage();
            try
            {
                if (window.Run() != (int)ResponseType.Accept)
                {
                    return false;
                }

                GoogleAuthenticatorSecret = window.RawKey;
                return true;
            }
            finally
            {
                window.Destroy();
            }
        }

        private void OnAdvancedOptions(object sender, EventArgs args)
        {
            // The dialog starts at the current count, and only OK copies the chosen count back;
            // Save applies it.
            var window = new AdvancedApplicationPasswordWindow();
            window.Iterations = this.Iterations;
            try
            {
                if (window.Run() == (int)ResponseType.Ok)
                {
                    this.Iterations = window.Iterations;
                }
            }
            finally
            {
                window.Destroy();
            }
        }

        private void OnApplicationPassword(object sender, EventArgs args)
        {
            // Any toggle here forgets that the custom password was the saved mode, so IsValid then
            // requires a new password.
            this.isApplicationPasswordCustomCheckedOriginalValue = false;
            RadioButton rb = ((RadioButton)sender);
            this.gridApplicationPassword.Sensitive = rb.Active;
        }

        private void OnApplicationPasswordEncrypt(object sender, EventArgs args)
        {
            this.butAdvancedApplicationPasswordOptions.Visible = this.chkApplicationPasswordEncrypt.Active;
        }

        private void OnEnhancedSecurity(object sender, EventArgs args)
        {
            RadioButton rb = ((RadioButton)sender);

            // Toggles made during LoadSettings are not counted as changes.
            if (this.Initialized)
            {
                this.OfflineSecurityChanged = true;
            }

            this.gridEnhancedSecurity.Sensitive = rb.Active;
        }

        private void OnLockWhenIdle(object sender, EventArgs args)
        {
            CheckButton cb = ((CheckButton)sender);

            this.boxIdleDelay.Sensitive = cb.Active;
        }

        private void OnOfflinePasswordChanged(object sender, EventArgs args)
        {
            this.OfflineSecurityChanged = true;
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            this.ApplicationPasswordChanged = true;
        }

        private void OnGoogle(object sender, EventArgs args)
        {
            this.gridGoogle.Sensitive = this.chkRequiredGoogleAuthenticator.Active;
        }

        private void OnYubikey(object sender, EventArgs args)
        {
            this.boxYubiKey.Sensitive = this.chkRequiredYubikeyAuthentication.Active;
        }

        private void OnConfigure(object sender, EventArgs args)
        {
            // The typed account name replaces the saved override only while the setup dialog runs
            // and is then restored, so the option itself changes only in Save.
            var accountName = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;

            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = txtOverrideAccountName.Text;

            this.SetGoogleAuthenticatorSecret();
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = accountName;
        }

        private void OnOverrideAccountNameChanged(object sender, EventArgs args)
        {
            // A new account name invalidates the current secret, so Save asks for setup again when
            // the authenticator is required.
            this.GoogleAuthenticatorSecret = null;
        }
    }
}
