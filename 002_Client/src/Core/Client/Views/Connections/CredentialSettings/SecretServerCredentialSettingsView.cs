/*
 * Edits the Secret Server credential settings of one Connection in a GTK view built from a
 * Gtk.Builder definition. The constructor binds the widgets, copies the values of
 * connection.Credentials into them through LoadSettings, and disables the whole notebook when the
 * password product is not licensed. Save checks the input for the chosen lookup method (CRCM:
 * Template, Secret or UserInput) and contacts the server through a short-lived SecretServerReader.
 * It then clears the fields that belong to the other methods and writes every widget back to the
 * credentials. Signal handlers show or hide widgets, enable or disable them, and let the user
 * browse for an entry. The secretId field is shared state: LoadSettings seeds it, OnTemplateBrowse
 * replaces it, CheckSecretServerSecretId resolves it and Save persists or clears it.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Button = Gtk.Button;
using Notebook = Gtk.Notebook;
using Pixbuf = Gdk.Pixbuf;
using CRCM = Daldevel.RemoteDesktopManager.SecretServerCredentialMethod;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(SecretServerCredentialResolverConnectionTypeDescriptor))]
    public class SecretServerCredentialSettingsView : BaseConnectionSettingsView
    {
		#pragma warning disable 0169, 0414
		#pragma warning disable 0649
		/// <summary>
		/// Fields marked Gtk.Builder.Object are filled by builder.Autoconnect in the constructor,
		/// matched by field name to builder objects, so they are null until Autoconnect runs.
		/// </summary>
		[Gtk.Builder.Object] private readonly Gtk.Box boxInvalidLicense;
		[Gtk.Builder.Object] private readonly Gtk.Image imgError;
		[Gtk.Builder.Object] private readonly Gtk.Label lblInvalidLicense;
		[Gtk.Builder.Object] private readonly Notebook notebook;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtURL;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtOrganization;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtDomain;
		[Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseAccountSettings;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtUsername;
		[Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseRadius;
		[Gtk.Builder.Object] private readonly ComboBox cbLookUp;
		/// <summary>
		/// Column 1 of this store holds the CRCM value that Save and OnLookUpChange read back for
		/// the active row.
		/// </summary>
		[Gtk.Builder.Object] private readonly Gtk.ListStore storeLookUp;
		[Gtk.Builder.Object] private readonly Stack stack;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtTemplate;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtName;
		[Gtk.Builder.Object] private readonly Button butTestSettings;
		[Gtk.Builder.Object] private readonly Gtk.SizeGroup sgTemplate;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtSecretName;
		[Gtk.Builder.Object] private readonly ComboBox cbMode;
		/// <summary>
		/// Column 1 holds the SecretServerCredentialMode value read by Save and OnModeChange.
		/// </summary>
		[Gtk.Builder.Object] private readonly Gtk.ListStore storeMode;
		[Gtk.Builder.Object] private readonly Gtk.Grid gridMode;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtUsernameCredential;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtDomainCredential;
		/// <summary>
		/// Not bound by the builder; the constructor creates it by wrapping the raw
		/// "txtPasswordCredential" widget together with the visibility button.
		/// </summary>
		private readonly Controls.PasswordEntry txtPasswordCredential;
		[Gtk.Builder.Object] private readonly Gtk.CheckButton chkTrim;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtUsernameField;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtDomainField;
		[Gtk.Builder.Object] private readonly Gtk.Entry txtPasswordField;
		#pragma warning restore 0169, 0414
		#pragma warning restore 0649

        /// <summary>
        /// Its Credentials are the source for LoadSettings and the target of Save; nothing is
        /// written to them before Save passes validation.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// Identifier of the entry picked for the Template method, kept as a string; it is written
        /// to SecretServerSecretId on save.
        /// </summary>
        private string secretId = string.Empty;

        /// <summary>
        /// Creates a fresh builder and passes it to the private constructor, which pulls the root
        /// widget and named children from it.
        /// </summary>
        public SecretServerCredentialSettingsView(Connection connection)
            : this (connection, Client.Helpers.BuilderHelper.CreateBuilder())
		{
		}

        private SecretServerCredentialSettingsView (Connection connection, Gtk.Builder builder)
            : base (builder.GetRawOwnedObject("MainWidget"))
        {
            // Must run first, because every bound field used below (labels, entries, combos) is
            // null until Autoconnect assigns it.
            builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);
            this.connection = connection;
            // Builds the warning text for the CheckOut product of the password license type; the
            // box holding it is shown only when unlicensed.
            lblInvalidLicense.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.Password, ProductLicense.ProductNames.CheckOut);
            imgError.Pixbuf = (Pixbuf)ImageResources.ErrorLarge;

            // Password visibility button
            new Controls.PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));

            // Password field
            txtPasswordCredential = new Controls.PasswordEntry(builder.GetRawOwnedObject("txtPasswordCredential"), builder.GetObject("butPasswordVisibility") as Gtk.Button) { TouchConnection = this.connection };

            // Runs after txtPasswordCredential is created, because LoadSettings assigns its
            // Password.
            LoadSettings();
            
            // When unlicensed, the warning box is shown and the notebook is made insensitive, so
            // no setting can be edited.
            boxInvalidLicense.Visible = !RegistrationManager.IsLicensed(ProductLicense.ProductTypes.Password);
            notebook.Sensitive = !boxInvalidLicense.Visible;
        }

        /// <summary>
        /// Returns false on any failed check. All validation and server calls come before the first
        /// write to connection.Credentials, so a failed save leaves the credentials unchanged.
        /// </summary>
        public override bool Save()
        {
            // Lookup
            if (!cbLookUp.GetActiveIter(out var iter))
                return false;
            // The combo's active row gives the lookup method, which decides the checks below and
            // the fields cleared in the switch.
            var lookUp = (CRCM)storeLookUp.GetValue(iter, 1);

            // Template
            if (string.IsNullOrEmpty(txtURL.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }

            if (lookUp == CRCM.Secret && string.IsNullOrEmpty(txtSecretName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                return false;
            }

            // For Template the server is contacted and secretId must resolve to an existing entry;
            // this also refreshes txtTemplate and txtName from the server.
            if (lookUp == CRCM.Template && !CheckSecretServerSecretId())
                return false;

            // Secret and UserInput only need a successful connection with the current settings.
            if (lookUp != CRCM.Template && !CheckSecretServerConnection())
                return false;

            // When account settings are used the per-connection username is blanked; on the next
            // load LoadSettings refills it from the user settings.
            if (chkUseAccountSettings.Active)
                txtUsername.Text = string.Empty;

            // Clears values that belong to the other methods so they are not saved.
            // PromptForCredential is true only for UserInput, and LoadSettings relies on it to
            // choose UserInput again.
            switch (lookUp)
            {
                case CRCM.Template:
                    txtSecretName.Text = string.Empty;
                    connection.Credentials.PromptForCredential = false;
                    break;
                case CRCM.Secret:
                    txtTemplate.Text = string.Empty;
                    txtName.Text = string.Empty;
                    secretId = string.Empty;
                    connection.Credentials.PromptForCredential = false;
                    break;
                case CRCM.UserInput:
                    txtTemplate.Text = string.Empty;
                    txtName.Text = string.Empty;
                    secretId = string.Empty;
                    txtSecretName.Text = string.Empty;
                    connection.Credentials.PromptForCredential = true;
                    break;
            }

            connection.Credentials.SecretServerWebUrl = txtURL.Text;
            connection.Credentials.SecretServerOrganization = txtOrganization.Text;
            connection.Credentials.SecretServerDomain = txtDomain.Text;
            connection.Credentials.UseMyAccountSettings = chkUseAccountSettings.Active;
            connection.Credentials.SecretServerUsername = txtUsername.Text;
            connection.Credentials.SecretServerUseRadiusPassword = chkUseRadius.Active;

            // If no mode is active, the previously stored SecretServerCredentialMode is left
            // unchanged.
            if (cbMode.GetActiveIter(out var modeIter))
            {
                connection.Credentials.SecretServerCredentialMode = (SecretServerCredentialMode)storeMode.GetValue(modeIter, 1);
            }

            connection.Credentials.SecretServerTemplate = txtTemplate.Text;
            connection.Credentials.SecretServerName = txtName.Text;
            connection.Credentials.SecretServerFilter = txtSecretName.Text;
            connection.Credentials.SecretServerPrivateKeyModeUsername = txtUsernameCredential.Text;
            connection.Credentials.SecretServerPrivateKeyModeDomain = txtDomainCredential.Text;
            connection.Credentials.SecretServerPrivateKeyModePassword = txtPasswordCredential.Password;
            connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot = chkTrim.Active;
            connection.Credentials.SecretServerUsernameField = txtUsernameField.Text;
            connection.Credentials.SecretServerDomainField = txtDomainField.Text;
            connection.Credentials.SecretServerPasswordField = txtPasswordField.Text;
            connection.Credentials.SecretServerSecretId = secretId;

            return true;
        }

        /// <summary>
        /// Copies connection.Credentials into the widgets; Save performs the reverse.
        /// </summary>
        private void LoadSettings()
        {
            // URL
            txtURL.Text = connection.Credentials.SecretServerWebUrl;

            // Organization
            txtOrganization.Text = connection.Credentials.SecretServerOrganization; 

            // Domain
            txtDomain.Text = connection.Credentials.SecretServerDomain;

            // Radius
            chkUseAccountSettings.Active = connection.Credentials.UseMyAccountSettings;
            // Set before the username block, which may override the account-settings checkbox
            // chosen here.
            chkUseRadius.Active = connection.Credentials.SecretServerUseRadiusPassword;

            // Username
            if (string.IsNullOrEmpty(connection.Credentials.SecretServerUsername))
            {
                txtUsername.Text = DataSourceService.UserSettings.SecretServerUsername;
                chkUseAccountSettings.Active = !string.IsNullOrEmpty(DataSourceService.UserSettings.SecretServerUsername);
            }
            else
                txtUsername.Text = connection.Credentials.SecretServerUsername;

            // Look Up
            var lookUp = CRCM.Secret;
            // Derives the lookup method from the saved values. PromptForCredential true, or an
            // empty SecretId and an empty Filter, gives UserInput. SecretId "12" with an empty
            // Filter gives Template. Any non-empty Filter gives Secret, even when a SecretId is
            // also set.
            if (connection.Credentials.PromptForCredential || (string.IsNullOrEmpty(connection.Credentials.SecretServerSecretId) && string.IsNullOrEmpty(connection.Credentials.SecretServerFilter)))
                lookUp = CRCM.UserInput;
            else if (string.IsNullOrEmpty(connection.Credentials.SecretServerFilter))
                lookUp = CRCM.Template;
            // The predicate passed to the helper compares each CRCM value with the lookUp derived
            // above.
            Helpers.EnumHelper.PopulateLocalized<CRCM>(cbLookUp, (value) => value == lookUp);

            // Template
            txtTemplate.Text = connection.Credentials.SecretServerTemplate;
            txtName.Text = connection.Credentials.SecretServerName;

            // Secret
            txtSecretName.Text = connection.Credentials.SecretServerFilter;

            // Mode
            Helpers.EnumHelper.PopulateLocalized<SecretServerCredentialMode>(cbMode, (value) => value == connection.Credentials.SecretServerCredentialMode);
            
            // Private key  
            txtUsernameCredential.Text = connection.Credentials.SecretServerPrivateKeyModeUsername;
            txtDomainCredential.Text = connection.Credentials.SecretServerPrivateKeyModeDomain;
            // Assigned through the PasswordEntry wrapper rather than a Gtk.Entry Text property.
            txtPasswordCredential.Password = connection.Credentials.SecretServerPrivateKeyModePassword;

            // Advanced(Addition)
            chkTrim.Active = connection.Credentials.SecretServerTrimMachineDomainAfterFirstDot;
            txtUsernameField.Text = connection.Credentials.SecretServerUsernameField;
            txtDomainField.Text = connection.Credentials.SecretServerDomainField;
            txtPasswordField.Text = connection.Credentials.SecretServerPasswordField;

            // Private members
            secretId = connection.Credentials.SecretServerSecretId;
        }

        /// <summary>
        /// Builds throwaway credentials from the current widgets, expanding variables in domain and
        /// username, and asks the server whether secretId exists. It does not pass the RADIUS
        /// option, unlike CheckSecretServerConnection.
        /// </summary>
        private bool CheckSecretServerSecretId()
        {
            var credentials = new CredentialsConnection
            {
                SecretServerWebUrl = txtURL.Text,
                SecretServerOrganization = txtOrganization.Text,
                SecretServerDomain = VariableManager.ExpandVariables(txtDomain.Text),
                UseMyAccountSettings = chkUseAccountSettings.Active,
                SecretServerUsername = VariableManager.ExpandVariables(txtUsername.Text)
            };

            // The reader is disposed when the block exits, including on the early returns.
            using (var reader = new SecretServerReader(credentials))
            {
                if (!reader.Proxy.IsConnected)
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);
                    return false;
                }

                // An empty or unknown secretId falls out of the block to the generic "choose a
                // valid entry" error.
                if (!string.IsNullOrEmpty(secretId) && reader.Proxy.IsSecretIdExists(secretId))
                {
                    // On success the template and name boxes are overwritten with the server's
                    // values for the entry.
                    txtTemplate.Text = reader.Proxy.GetTemplate(secretId);
                    txtName.Text = reader.Proxy.GetName(secretId);
                    return true;
                }
            }

            UIService.ShowErrorMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);

            return false;
        }

        /// <summary>
        /// Opens the license help page through TrackingManager, tagged with the help campaign.
        /// </summary>
        private void OnHelpLicense(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://license-help.example/redirection", TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Only checks that the server accepts the current settings, including the RADIUS option;
        /// no secret is looked up.
        /// </summary>
        private bool CheckSecretServerConnection()
        {
            using (var reader = new SecretServerReader(new CredentialsConnection
            {
                SecretServerWebUrl = txtURL.Text,
                SecretServerOrganization = txtOrganization.Text,
                SecretServerDomain = VariableManager.ExpandVariables(txtDomain.Text),
                UseMyAccountSettings = chkUseAccountSettings.Active,
                SecretServerUsername = VariableManager.ExpandVariables(txtUsername.Text),
                SecretServerUseRadiusPassword = chkUseRadius.Active
            }))
            {
                if (reader.Proxy.IsConnected)
                    return true;
            }

            UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);

            return false;
        }

        /// <summary>
        /// Opens the entry picker with the current server settings, without RADIUS. A cancelled
        /// picker returns null and changes nothing.
        /// </summary>
        private void OnTemplateBrowse(object sender, EventArgs args)
        {
            var connection = new CredentialsConnection
            {
                SecretServerWebUrl = txtURL.Text,
                SecretServerOrganization = txtOrganization.Text,
                SecretServerDomain = VariableManager.ExpandVariables(txtDomain.Text),
                UseMyAccountSettings = chkUseAccountSettings.Active,
                SecretServerUsername = VariableManager.ExpandVariables(txtUsername.Text)
            };

            var entry = UIService.ShowSelectSecretServerEntry(connection);

            if (entry == null)
                return;

            // Stored before validation, so the new id stays in secretId even if the check below
            // fails.
            secretId = entry.SecretId.ToString();
            // The result is ignored; on failure CheckSecretServerSecretId has already shown its
            // own error.
            CheckSecretServerSecretId();
        }

        private void OnHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://help.example/credentials_secretserver.htm", TrackingManager.CampaignHelp);
        }

        private void OnTestSettings(object sender, EventArgs args)
        {
            // On failure the user sees two errors: first the one from CheckSecretServerSecretId,
            // then this one.
            if (!CheckSecretServerSecretId())
            {
                UIService.ShowErrorMessage(MsgResources.UnableToConnectOrTheSecretDoesNotExist);
                return;
            }
            
            UIService.ShowMessage(MsgResources.TestSuccessful);
        }

        private void OnModeChange(object sender, EventArgs args)
        {
            if (!cbMode.GetActiveIter(out var iter))
                return;

            // The private-key grid is shown only for PrivateKey mode; any other mode hides it.
            gridMode.Visible =  (SecretServerCredentialMode)storeMode.GetValue(iter, 1) == SecretServerCredentialMode.PrivateKey;
        }

        private void OnLookUpChange(object sender, EventArgs args)
        {
            if (!cbLookUp.GetActiveIter(out var iter))
                return;

            var lookUp = (CRCM)storeLookUp.GetValue(iter, 1);

            // UserInput needs no template or secret name, so the whole stack is hidden.
            if (lookUp == CRCM.UserInput)
            {
                stack.Visible = false;
                return;
            }

            stack.Visible = true;
            // Template shows the "template" page; every other non-UserInput value, here Secret,
            // shows the "name" page.
            stack.SetVisibleChildFull(lookUp == CRCM.Template ? "template" : "name", StackTransitionType.None);
        }

        private void OnUseAccountSettingsToggle(object sender, EventArgs args)
        {
            // A checked box disables manual username entry, matching Save, which blanks the
            // username in that case.
            txtUsername.Sensitive = !chkUseAccountSettings.Active;
        }

        private void OnTemplateChange(object sender, EventArgs args)
        {
            // Testing is enabled only when both template and name are non-empty, which normally
            // follows a successful lookup.
            butTestSettings.Sensitive = !string.IsNullOrEmpty(txtTemplate.Text) && !string.IsNullOrEmpty(txtName.Text);
        }

        private void OnInfoChanged(object sender, EventArgs args)
        {
            var sensitive = !string.IsNullOrEmpty(this.txtURL.Text) && (!string.IsNullOrEmpty(this.txtUsername.Text) || this.chkUseAccountSettings.Active);
            // Applies the result to every widget in the template size group, including the browse
            // controls it contains.
            sgTemplate.Widgets.ForEach((widget) => widget.Sensitive = sensitive);
        }
    }
}
