/*
 * Edits how a connection resolves its credentials from a secret server over REST. The constructor
 * builds the widgets, LoadSettings copies the connection's stored Credentials values into them,
 * and Save checks them through CanSave and then writes every value back. The three combo-backed
 * properties read the selected enum from column COMBOBOX_VALUE of each list store, and fall back
 * to a default when no row is active. OnTemplateBrowse authenticates with the values currently
 * typed rather than the saved ones, lets the user pick an entry and keeps its ID in secretId; Save
 * stores that ID only for the Template method. The change handlers show or hide the panels that
 * match the chosen lookup method and credential mode, and Save blanks stored fields that the
 * current choices make irrelevant.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Kernel;
using Gdk;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Save is the only method here that writes to connection.Credentials; until then all edits
    /// live in the widgets and in secretId.
    /// </summary>
    [EditorForTypeDescriptor(typeof(SecretServerRestCredentialResolverConnectionTypeDescriptor))]
    public class SecretServerRestCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the list-store column that holds the enum value for each row of
        /// cbTwoFactorMode, cbLookUp and cbMode; every getter and change handler casts the value
        /// read from this column.
        /// </summary>
        private const int COMBOBOX_VALUE = 1;

        #region Widgets

        /// <summary>
        /// Each Builder.Object field is set by builder.Autoconnect in the constructor and stays
        /// null before that call.
        /// </summary>
        [Builder.Object] private readonly Gtk.Box boxInvalidLicense             = null;
        [Builder.Object] private readonly Gtk.Image imgError                    = null;
        [Builder.Object] private readonly Gtk.Label lblInvalidLicense           = null;
        [Builder.Object] private readonly Gtk.Notebook notebook                 = null;
        [Builder.Object] private readonly Gtk.Entry txtUrl                      = null;
        [Builder.Object] private readonly Gtk.CheckButton chkUseMyAccountSettings = null;
        [Builder.Object] private readonly Gtk.CheckButton chkUseWindowsAuthentication = null;
        [Builder.Object] private readonly Gtk.Entry txtUsername = null;
        [Builder.Object] private readonly Gtk.Entry txtDomain = null;
        [Builder.Object] private readonly Gtk.CheckButton chkAlwaysAskPassword = null;
        [Builder.Object] private readonly Gtk.ComboBox cbTwoFactorMode = null;
        [Builder.Object] private readonly Gtk.ListStore storeTwoFactorMode = null;
        [Builder.Object] private readonly Gtk.Image imgTwoFactor = null;
        [Builder.Object] private readonly Gtk.SizeGroup sgMyAccountSettings = null;
        [Builder.Object] private readonly Gtk.SizeGroup sgPassword                          = null;
        /// <summary>
        /// Not bound by the builder: it is built in the constructor around the raw entry and its
        /// visibility button, and it is null until then.
        /// </summary>
        readonly Client.Views.Controls.PasswordEntry txtPassword;
        [Builder.Object] private readonly Gtk.ComboBox cbLookUp                             = null;
        [Builder.Object] private readonly Gtk.ListStore storeLookUp                         = null;
        [Builder.Object] private readonly Gtk.Stack stack                                   = null;
        [Builder.Object] private readonly Gtk.Entry txtTemplate                             = null;
        [Builder.Object] private readonly Gtk.Entry txtName                                 = null;
        [Builder.Object] private readonly Gtk.SizeGroup sgTemplate                          = null;
        [Builder.Object] private readonly Gtk.Entry txtSecretName = null;
        [Builder.Object] private readonly Gtk.CheckButton chkExactMatch = null;
        [Builder.Object] private readonly Gtk.ComboBox cbMode = null;
        [Builder.Object] private readonly Gtk.ListStore storeMode = null;
        [Builder.Object] private readonly Gtk.Grid gridMode = null;
        [Builder.Object] private readonly Gtk.Entry txtUsernameCredential = null;
        [Builder.Object] private readonly Gtk.Entry txtDomainCredential = null;
        /// <summary>
        /// Built the same way as txtPassword, for the private-key credential password.
        /// </summary>
        readonly Client.Views.Controls.PasswordEntry txtPasswordCredential;
        [Builder.Object] private readonly Gtk.CheckButton chkTrim = null;
        [Builder.Object] private readonly Gtk.Entry txtUsernameField = null;
        [Builder.Object] private readonly Gtk.Entry txtDomainField = null;
        [Builder.Object] private readonly Gtk.Entry txtPasswordField = null;

        #endregion Widgets

        /// <summary>
        /// The connection being edited; LoadSettings reads its Credentials and Save writes them.
        /// </summary>
        readonly Connection connection;
        /// <summary>
        /// ID of the entry picked in OnTemplateBrowse or loaded from SecretServerSecretId; no
        /// widget shows it, and CanSave rejects the Template method while it is null or empty.
        /// </summary>
        string secretId = null;

        /// <summary>
        /// Creates a fresh builder and passes it to the private constructor, which takes MainWidget
        /// from it as the view's root.
        /// </summary>
        public SecretServerRestCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        SecretServerRestCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            this.lblInvalidLicense.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.RemoteDesktopManager, ProductLicense.ProductNames.RemoteDesktopManagerLinux);
            this.imgError.Pixbuf = ImageResources.ErrorLarge;

            // Both wrappers are created before LoadSettings, which assigns txtPassword.Password
            // and txtPasswordCredential.Password.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"))) { TouchConnection = this.connection };
            this.txtPasswordCredential = new PasswordEntry(builder.GetRawOwnedObject("txtPasswordCredential"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordCredentialVisibility"))) { TouchConnection = this.connection };

            LoadSettings();

            // Runs after LoadSettings, so an unlicensed install still shows the stored values, but
            // the whole notebook is disabled while the warning box is visible.
            this.boxInvalidLicense.Visible = !RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RemoteDesktopManager, false);
            this.notebook.Sensitive = !this.boxInvalidLicense.Visible;

            // When policy hides this box, LoadSettings has already left it unticked, so Save
            // stores false for SecretServerUseMyAccountSettings.
            this.chkUseMyAccountSettings.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
        }

        /// <summary>
        /// Selected two-factor mode, or None when the combo has no active row.
        /// </summary>
        SecretServerTwoFactorMode TwoFactorMode
        {
            get
            {
                if (this.cbTwoFactorMode.GetActiveIter(out var iter))
                {
                    return (SecretServerTwoFactorMode)this.storeTwoFactorMode.GetValue(iter, COMBOBOX_VALUE);
                }

                return SecretServerTwoFactorMode.None;
            }
        }

        /// <summary>
        /// Selected lookup method, defaulting to Template when no row is active; with that default,
        /// CanSave demands a secretId.
        /// </summary>
        SecretServerCredentialMethod CredentialMethod
        {
            get
            {
                if (this.cbLookUp.GetActiveIter(out var iter))
                {
                    return (SecretServerCredentialMethod)this.storeLookUp.GetValue(iter, COMBOBOX_VALUE);
                }

                return SecretServerCredentialMethod.Template;
            }
        }

        /// <summary>
        /// Selected credential mode, defaulting to Password when no row is active.
        /// </summary>
        SecretServerCredentialMode CredentialMode
        {
            get
            {
                if (this.cbMode.GetActiveIter(out var iter))
                {
                    return (SecretServerCredentialMode)this.storeMode.GetValue(iter, COMBOBOX_VALUE);
                }

                return SecretServerCredentialMode.Password;
            }
        }

        /// <summary>
        /// Returns false without touching Credentials when CanSave fails; otherwise writes every
        /// field and returns true.
        /// </summary>
        public override bool Save()
        {
            if (!CanSave())
            {
                return false;
            }

            this.connection.Credentials.SecretServerWebUrl = txtUrl.Text;
            // Username and domain are stored empty whenever my-account settings or Windows
            // authentication supply the identity, whatever the entries contain.
            this.connection.Credentials.SecretServerUsername = this.chkUseMyAccountSettings.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : txtUsername.Text;
            this.connection.Credentials.SecretServerDomain = this.chkUseMyAccountSettings.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : txtDomain.Text;
            // The password is also blanked when always-ask is on, so no typed password is kept in
            // that case; for example, my-account off, Windows auth off and always-ask on give an
            // empty SecretServerPassword and SecretServerAlwaysAskPassword true.
            this.connection.Credentials.SecretServerPassword = this.chkUseMyAccountSettings.Active || this.chkAlwaysAskPassword.Active || this.chkUseWindowsAuthentication.Active ? string.Empty : txtPassword.Password;
            this.connection.Credentials.SecretServerUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            // Windows authentication overrides always-ask and two-factor, but my-account settings
            // override Windows authentication: with both boxes ticked, UseWindowsAuthentication is
            // saved false and TwoFactorMode comes from the combo.
            this.connection.Credentials.SecretServerAlwaysAskPassword = this.chkAlwaysAskPassword.Active && !this.chkUseWindowsAuthentication.Active;
            this.connection.Credentials.SecretServerTwoFactorMode = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active ? SecretServerTwoFactorMode.None : this.TwoFactorMode;
            this.connection.Credentials.SecretServerUseWindowsAuthentication = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active;

            var method = CredentialMethod;
            this.connection.Credentials.SecretServerCredentialMethod = method;
            // Template, name and secretId are kept only for the Template method, so switching to
            // another method and saving discards the chosen entry.
            this.connection.Credentials.SecretServerTemplate = method != SecretServerCredentialMethod.Template ? string.Empty : txtTemplate.Text;
            this.connection.Credentials.SecretServerName = method != SecretServerCredentialMethod.Template ? string.Empty : txtName.Text;
            this.connection.Credentials.SecretServerSecretId = method != SecretServerCredentialMethod.Template ? string.Empty : secretId;

            // Filter and exact-match are kept only for the Search method.
            this.connection.Credentials.SecretServerFilter = method != SecretServerCredentialMethod.Search ? string.Empty : txtSecretName.Text;
            this.connection.Credentials.SecretServerSearchIsExactMatch = method == SecretServerCredentialMethod.Search && this.chkExactMatch.Active;

            var mode = CredentialMode;
            this.connection.Credentials.SecretServerCredentialMode = mode;
            // Private-key username, domain and password are kept only in PrivateKey mode, the same
            // mode in which OnModeChange shows gridMode.
            this.connection.Credentials.SecretServerPrivateKeyModeUsername = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtUsernameCredential.Text;
            this.connection.Credentials.SecretServerPrivateKeyModeDomain = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtDomainCredential.Text;
            this.connection.Credentials.SecretServerPrivateKeyModePassword = mode != SecretServerCredentialMode.PrivateKey ? string.Empty : txtPasswordCredential.Password;

            this.connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot = this.chkTrim.Active;

            // The three field-name entries are saved as typed, in every method and mode.
            this.connection.Credentials.SecretServerUsernameField = txtUsernameField.Text;
            this.connection.Credentials.SecretServerDomainField = txtDomainField.Text;
            this.connection.Credentials.SecretServerPasswordField = txtPasswordField.Text;

            return true;
        }

        /// <summary>
        /// Copies the stored Credentials into the widgets; for each enum combo, PopulateLocalized
        /// fills the rows and the predicate marks the stored value as the active row.
        /// </summary>
        void LoadSettings()
        {
            txtUrl.Text = this.connection.Credentials.SecretServerWebUrl;
            txtUsername.Text = this.connection.Credentials.SecretServerUsername;
            txtDomain.Text = this.connection.Credentials.SecretServerDomain;
            this.txtPassword.Password = this.connection.Credentials.SecretServerPassword;

            // The stored my-account flag is ignored when policy disables my-account settings.
            this.chkUseMyAccountSettings.Active = this.connection.Credentials.SecretServerUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.chkUseWindowsAuthentication.Active = this.connection.Credentials.SecretServerUseWindowsAuthentication;
            this.chkAlwaysAskPassword.Active = this.connection.Credentials.SecretServerAlwaysAskPassword;

            EnumHelper.PopulateLocalized<SecretServerTwoFactorMode>(this.cbTwoFactorMode, value => value == this.connection.Credentials.SecretServerTwoFactorMode);
            EnumHelper.PopulateLocalized<SecretServerCredentialMethod>(this.cbLookUp, value => value == this.connection.Credentials.SecretServerCredentialMethod);
            txtTemplate.Text = this.connection.Credentials.SecretServerTemplate;
            txtName.Text = this.connection.Credentials.SecretServerName;
            secretId = this.connection.Credentials.SecretServerSecretId;

            this.txtSecretName.Text = this.connection.Credentials.SecretServerFilter;
            this.chkExactMatch.Active = this.connection.Credentials.SecretServerSearchIsExactMatch;

            EnumHelper.PopulateLocalized<SecretServerCredentialMode>(this.cbMode, value => value == this.connection.Credentials.SecretServerCredentialMode);
            this.txtUsernameCredential.Text = this.connection.Credentials.SecretServerPrivateKeyModeUsername;
            this.txtDomainCredential.Text = this.connection.Credentials.SecretServerPrivateKeyModeDomain;
            this.txtPasswordCredential.Password = this.connection.Credentials.SecretServerPrivateKeyModePassword;

            this.chkTrim.Active = this.connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot;

            this.txtUsernameField.Text = this.connection.Credentials.SecretServerUsernameField;
            this.txtDomainField.Text = this.connection.Credentials.SecretServerDomainField;
            this.txtPasswordField.Text = this.connection.Credentials.SecretServerPasswordField;
        }

        /// <summary>
        /// Validation applies only when the connection's credential type is SecretServerRest; any
        /// other type passes without checks.
        /// </summary>
        bool CanSave()
        {
            if (this.connection.Credentials.CredentialType != CredentialResolverConnectionType.SecretServerRest)
            {
                return true;
            }

            // Fails without showing a validation message here, unlike the checks below.
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RemoteDesktopManager, true))
            {
                return false;
            }

            // The checks stop at the first failure, so the user sees one message at a time: the
            // URL first, then a picked entry for Template, then a secret name for Search; Browse
            // needs neither.
            if (string.IsNullOrEmpty(txtUrl.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (CredentialMethod == SecretServerCredentialMethod.Template
                && string.IsNullOrEmpty(secretId))
            {
                UIService.ShowValidationMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);
                return false;
            }

            if (CredentialMethod == SecretServerCredentialMethod.Search
                && string.IsNullOrEmpty(txtSecretName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the help page through TrackingManager under the help campaign.
        /// </summary>
        void OnHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://help.vendor.example/redirection/389c9751-0e14-490a-ad71-d6d7f4607a64", TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Builds a one-off reader from what is currently on screen, authenticates and lets the
        /// user pick an entry; it writes only txtTemplate, txtName and secretId, not the
        /// connection.
        /// </summary>
        void OnTemplateBrowse(object sender, EventArgs args)
        {
            var url = txtUrl.Text;
            var username = txtUsername.Text;
            var domain = txtDomain.Text;
            var password = txtPassword.Password;

            // Same precedence as Save: my-account settings cancel Windows authentication, Windows
            // authentication forces two-factor None, and always-ask counts only when neither
            // applies; for example, my-account on with always-ask on gives askPassword false.
            var useWindowsAuthentication = this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccountSettings.Active;
            var twoFactorMode = useWindowsAuthentication ? SecretServerTwoFactorMode.None : this.TwoFactorMode;
            var askPassword = !useWindowsAuthentication && !this.chkUseMyAccountSettings.Active && this.chkAlwaysAskPassword.Active;

            // Account values replace the typed ones only when the box is ticked and policy allows
            // my-account settings.
            if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // If the stored account lacks a username or password, the account settings dialog
                // is shown, and a false result aborts the browse; the values below are read from
                // UserSettings after that dialog.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.SecretServerPassword))
                {
                    if (!UIService.ShowSecretServerMyAccountSettings())
                    {
                        return;
                    }
                }

                username = DataSourceManager.UserSettings.SecretServerUsername;
                domain = DataSourceManager.UserSettings.SecretServerDomain;
                password = DataSourceManager.UserSettings.SecretServerPassword;
            }

            var secretServerReader = SecretServerManager.InitializeReader(
                new SecretServerConfiguration(url, username, domain, password.ToSecureString(), twoFactorMode, askPassword, useWindowsAuthentication)
            );

            // A user cancel during authentication ends quietly; any other exception shows its
            // message and aborts before the picker opens.
            try
            {
                secretServerReader.Authenticate(false);
            }
            catch (UserCancelConnectionException) { return; }
            catch(Exception ex)
            {
                UIService.ShowErrorMessage(ex.Message, false);
                return;
            }

            // The picker reuses the reader that just authenticated.
            var result = UIService.ShowSelectSecretServerRestEntry(secretServerReader);

            if (result.Canceled)
            {
                return;
            }

            this.txtTemplate.Text = result.SecretTemplateName;
            this.txtName.Text = result.Name;
            // The ID is kept in its string form, the form that CanSave tests and Save stores.
            this.secretId = result.ID.ToString();
        }

        /// <summary>
        /// Shows gridMode only in PrivateKey mode; with no active row, the visibility stays as it
        /// was.
        /// </summary>
        void OnModeChange(object sender, EventArgs args)
        {
            if (!this.cbMode.GetActiveIter(out var iter))
            {
                return;
            }

            var mode = (SecretServerCredentialMode)this.storeMode.GetValue(iter, COMBOBOX_VALUE);
            this.gridMode.Visible = mode == SecretServerCredentialMode.PrivateKey;
        }

        /// <summary>
        /// Browse hides the stack entirely; Template shows the "template" page and any other
        /// method, such as Search, shows the "name" page, with no transition animation.
        /// </summary>
        void OnLookUpChange(object sender, EventArgs args)
        {
            if (!this.cbLookUp.GetActiveIter(out var iter))
            {
                return;
            }

            var method = (SecretServerCredentialMethod)this.storeLookUp.GetValue(iter, COMBOBOX_VALUE);

            if (method == SecretServerCredentialMethod.Browse)
            {
                this.stack.Visible = false;
                return;
            }

            this.stack.Visible = true;
            this.stack.SetVisibleChildFull(method == SecretServerCredentialMethod.Template ? "template" : "name", StackTransitionType.None);
        }

        /// <summary>
        /// An empty result, as from a cancelled generator, keeps the current password.
        /// </summary>
        void OnPasswordGenerator(object sender, EventArgs args)
        {
            var pass = UIService.ShowPasswordGenerator(true);

            if(string.IsNullOrEmpty(pass))
            {
                return;
            }

            txtPassword.Password = pass;
        }

        /// <summary>
        /// Enables a widget only when neither my-account settings nor Windows authentication
        /// supplies the identity, the same cases in which Save stores an empty username and domain.
        /// </summary>
        void AccountSettingsEnable(Widget widget)
        {
            widget.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkUseWindowsAuthentication.Active;
        }

        /// <summary>
        /// Adds always-ask to the disabling conditions, matching the cases in which Save blanks the
        /// password.
        /// </summary>
        void LoginSettingsEnable(Widget widget)
        {
            widget.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkUseWindowsAuthentication.Active && !this.chkAlwaysAskPassword.Active;
        }
    }
}
