/*
 * A Gtk editor for a credential-resolver connection. It copies the server, repository, credential
 * choice, login options, certificate settings and name filter from the connection's Credentials
 * into widgets, and Save writes them back. Every checkbox and combo handler calls
 * SetControlStates, which turns widgets on or off and shows or hides them to match the current
 * choices. The repository and credential browse handlers build a data source from the widget
 * values through SetupDataSource, then store the picked name and id. Save reads those stored
 * values later. Save checks its rules in order and writes nothing if any check fails.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Constants;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Button = Gtk.Button;
using Image = Daldevel.Drawing.Image;
using UserControl = Gtk.Bin;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.SOLROTIACredentialResolverConnectionTypeDescriptor))]
    public class SOLROTIACredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the model column that holds the enum value in each combo; all four Current*
        /// properties read this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Gtk.Label lblUserName;
        [Builder.Object] private readonly Gtk.Label lblPassword;
        [Builder.Object] private readonly Button butPasswordVisibility;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly CheckButton chkUseMyAccount;
        [Builder.Object] private readonly CheckButton chkUseOffice365Auth;
        [Builder.Object] private readonly CheckButton chkUseWindowsAuthentication;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPasswordStrength;
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly Entry txtVault;
        /// <summary>
        /// Not bound by the builder; the constructor creates it around the raw "txtPassword"
        /// widget, so it exists only after that step.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Frame frameDefault;
        [Builder.Object] private readonly Frame frameNameFiltering;

        [Builder.Object] private readonly Button butBrowseCredentials;
        [Builder.Object] private readonly Entry txtCredential;
        [Builder.Object] private readonly Entry txtSOLROTIAFilter;
        [Builder.Object] private readonly ComboBox cbSOLROTIAMethod;
        [Builder.Object] private readonly ComboBox cbNameFilteringMode;
        [Builder.Object] private readonly ComboBox cbNameFilteringCaseSensitive;

        [Builder.Object] private readonly Gtk.Label lblClientCertificateAuthenticationMode;
        [Builder.Object] private readonly Gtk.Label lblCertificateThumbprint;
        [Builder.Object] private readonly Button butBrowseCertificate;
        [Builder.Object] private readonly Entry txtCertificateThumbprint;
        [Builder.Object] private readonly ComboBox cbCertificateMode;

        /// <summary>
        /// Read once by LoadSettings and written only by Save; the view edits this object's
        /// Credentials in place.
        /// </summary>
        private readonly Connection credentialsConnection;
        /// <summary>
        /// Repository id, kept apart from the name shown in txtVault. LoadSettings or OnBrowseVault
        /// set it; Save stores it, and OnBrowseCredentials refuses to run while it is empty.
        /// </summary>
        private string repositoryId;
        /// <summary>
        /// Id of the picked credential entry. OnBrowseCredentials sets it, and Save requires it
        /// when the method is Default.
        /// </summary>
        private string selectedConnectionId;

        public SOLROTIACredentialSettingsView(Connection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/CredentialSettings/SOLROTIACredentialSettingsView.cs"))
        {
        }

        /// <summary>
        /// Autoconnect must run first because it fills the [Builder.Object] fields. The password
        /// wrappers need those fields, and LoadSettings needs all of them, so it comes last.
        /// </summary>
        private SOLROTIACredentialSettingsView(Connection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.credentialsConnection = credentialsConnection;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            // The entry is linked to the same connection through TouchConnection, and
            // butPasswordVisibility is passed in as its visibility toggle.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), butPasswordVisibility) { TouchConnection = this.credentialsConnection };
            // The strength entry is attached to txtPassword so it can follow the password text.
            new PasswordStrengthEntry(this.txtPasswordStrength.OwnedHandle, this.txtPassword);

            LoadSettings(credentialsConnection);
        }

        /// <summary>
        /// Each Current* property returns the enum in the active row, or a fixed fallback when no
        /// row is active: Default, Contains, Default and None, in order.
        /// </summary>
        private SOLROTIAMethod CurrentSOLROTIAMethod => this.cbSOLROTIAMethod.GetActiveIter(out var iter) ? (SOLROTIAMethod) this.cbSOLROTIAMethod.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : SOLROTIAMethod.Default;
        private SolrotiaNameFilteringMode CurrentNameFilteringMode => this.cbNameFilteringMode.GetActiveIter(out var iter) ? (SolrotiaNameFilteringMode) this.cbNameFilteringMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : SolrotiaNameFilteringMode.Contains;
        private DefaultBoolean CurrentNameFilteringCaseSensitive => this.cbNameFilteringCaseSensitive.GetActiveIter(out var iter) ? (DefaultBoolean) this.cbNameFilteringCaseSensitive.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.Default;
        private ClientCertificateAuthentication CurrentCertificateMode => this.cbCertificateMode.GetActiveIter(out var iter) ? (ClientCertificateAuthentication) this.cbCertificateMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ClientCertificateAuthentication.None;

        /// <summary>
        /// Returns false and shows one error at the first failed check: server, then repository
        /// name, then credential id for Default, then filter text for NameFiltering. Nothing is
        /// written to Credentials before all checks pass.
        /// </summary>
        public override bool Save()
        {
            if (string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtVault.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryIsRequired);
                return false;
            }

            var currentSOLROTIAMethod = CurrentSOLROTIAMethod;

            if (currentSOLROTIAMethod == SOLROTIAMethod.Default && string.IsNullOrEmpty(this.selectedConnectionId))
            {
                UIManager.ShowErrorMessage(MsgResources.CredentialIsRequired);
                return false;
            }

            if (currentSOLROTIAMethod == SOLROTIAMethod.NameFiltering && string.IsNullOrEmpty(this.txtSOLROTIAFilter.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.ANameMustBeEnteredForTheNameFilteringMethod);
                return false;
            }

            // With Always ask password ticked, the password is blanked before it is stored, so
            // SOLROTIAPassword is saved as empty.
            if (this.chkAlwaysAskPassword.Active)
            {
                this.txtPassword.Password = string.Empty;
            }

            this.credentialsConnection.Credentials.SOLROTIAServer = this.txtServer.Text;
            this.credentialsConnection.Credentials.SOLROTIAUsername = this.txtUsername.Text;
            this.credentialsConnection.Credentials.SOLROTIAPassword = this.txtPassword.Password;
            this.credentialsConnection.Credentials.SOLROTIARepositoryName = this.txtVault.Text;
            this.credentialsConnection.Credentials.SOLROTIARepositoryID = this.repositoryId;
            this.credentialsConnection.Credentials.SOLROTIAAlwaysAskPassword = this.chkAlwaysAskPassword.Active;
            // A ticked box counts only while it is also sensitive. For example, if Use my account
            // is ticked but Windows authentication is active, SetControlStates made the box
            // insensitive, so false is saved. The policy can also force false.
            this.credentialsConnection.Credentials.SOLROTIAUseMyAccountSettings = this.chkUseMyAccount.Active && this.chkUseMyAccount.Sensitive && !PolicyManager.Policy.DisableMyAccountSettings;
            this.credentialsConnection.Credentials.SOLROTIAUseAzureADAuthentication = this.chkUseOffice365Auth.Active && this.chkUseOffice365Auth.Sensitive;
            this.credentialsConnection.Credentials.SOLROTIAUseWindowsAuthentication = this.chkUseWindowsAuthentication.Active && this.chkUseWindowsAuthentication.Sensitive;
            // The credential id and name are kept only for the Default method; any other method
            // saves them as empty strings.
            this.credentialsConnection.Credentials.SOLROTIACredentialId = currentSOLROTIAMethod == SOLROTIAMethod.Default ? this.selectedConnectionId : string.Empty;
            this.credentialsConnection.Credentials.SOLROTIACredentialName = currentSOLROTIAMethod == SOLROTIAMethod.Default ? this.txtCredential.Text : string.Empty;

            var certMode = CurrentCertificateMode;
            this.credentialsConnection.Credentials.SOLROTIAClientCertificateAuthentication = certMode;
            // The thumbprint is saved only in ThumbPrint mode; any other mode stores an empty
            // thumbprint.
            this.credentialsConnection.Credentials.SOLROTIAClientCertificateThumbprint = certMode == ClientCertificateAuthentication.ThumbPrint ? this.txtCertificateThumbprint.Text : string.Empty;

            this.credentialsConnection.Credentials.SOLROTIAMethod = currentSOLROTIAMethod;
            // Filter settings are kept only for NameFiltering; otherwise they reset to empty,
            // Contains and Default.
            this.credentialsConnection.Credentials.SOLROTIAFilter = currentSOLROTIAMethod == SOLROTIAMethod.NameFiltering ? this.txtSOLROTIAFilter.Text : string.Empty;
            this.credentialsConnection.Credentials.SOLROTIANameFilteringMode = currentSOLROTIAMethod == SOLROTIAMethod.NameFiltering ? CurrentNameFilteringMode : SolrotiaNameFilteringMode.Contains;
            this.credentialsConnection.Credentials.SOLROTIANameFilteringCaseSensitive = currentSOLROTIAMethod == SOLROTIAMethod.NameFiltering ? CurrentNameFilteringCaseSensitive : DefaultBoolean.Default;

            return true;
        }

        /// <summary>
        /// Fills the widgets from the stored values without validating them. It runs once, from the
        /// constructor.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            this.txtServer.Text = connection.Credentials.SOLROTIAServer;
            // The box loads unticked whenever the policy disables My Account settings, even if the
            // stored flag is true.
            this.chkUseMyAccount.Active = connection.Credentials.SOLROTIAUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.chkUseOffice365Auth.Active = connection.Credentials.SOLROTIAUseAzureADAuthentication;
            this.chkUseWindowsAuthentication.Active = connection.Credentials.SOLROTIAUseWindowsAuthentication;
            this.txtUsername.Text = connection.Credentials.SOLROTIAUsername;
            this.txtPassword.Password = connection.Credentials.SOLROTIAPassword;
            this.chkAlwaysAskPassword.Active = connection.Credentials.SOLROTIAAlwaysAskPassword;
            this.txtVault.Text = connection.Credentials.SOLROTIARepositoryName;
            this.repositoryId = connection.Credentials.SOLROTIARepositoryID;
            this.txtCredential.Text = connection.Credentials.SOLROTIACredentialName;
            this.selectedConnectionId = connection.Credentials.SOLROTIACredentialId;

            // Each combo is filled from its enum, and the row equal to the stored value is chosen
            // through the predicate.
            cbCertificateMode.PopulateLocalized<ClientCertificateAuthentication>(x => x == connection.Credentials.SOLROTIAClientCertificateAuthentication);
            this.txtCertificateThumbprint.Text = connection.Credentials.SOLROTIAClientCertificateThumbprint;

            cbSOLROTIAMethod.PopulateLocalized<SOLROTIAMethod>(x => x == connection.Credentials.SOLROTIAMethod);
            this.txtSOLROTIAFilter.Text = connection.Credentials.SOLROTIAFilter;

            // Also passes Equal and a label override for Contains to PopulateLocalized. Save still
            // falls back to Contains when no row is active.
            cbNameFilteringMode.PopulateLocalized<SolrotiaNameFilteringMode>(x => x == connection.Credentials.SOLROTIANameFilteringMode, new[] { SolrotiaNameFilteringMode.Equal }, new Dictionary<SolrotiaNameFilteringMode, string>
            {
                {SolrotiaNameFilteringMode.Contains, BusinessResources.SolrotiaNameFilteringMode_Contains}
            });

            // DefaultBoolean.Default is given the DefaultBoolean_False resource text as its label,
            // and False is passed in the exclusion array.
            cbNameFilteringCaseSensitive.PopulateLocalized<DefaultBoolean>(x => x == connection.Credentials.SOLROTIANameFilteringCaseSensitive, new[] { DefaultBoolean.False }, new Dictionary<DefaultBoolean, string>
            {
                {DefaultBoolean.Default, BusinessResources.DefaultBoolean_False}
            });
        }

        /// <summary>
        /// Derives widget states only from the current checkbox and combo values, so every handler
        /// can call it in any order.
        /// </summary>
        private void SetControlStates()
        {
            this.chkUseMyAccount.Visible = !PolicyManager.Policy.DisableMyAccountSettings;
            // Use my account and the two other sign-in boxes block each other. With Windows
            // authentication ticked, Use my account turns off; with Use my account ticked, both
            // others turn off.
            this.chkUseMyAccount.Sensitive = !this.chkUseWindowsAuthentication.Active && !this.chkUseOffice365Auth.Active;
            this.chkUseOffice365Auth.Sensitive = !this.chkUseMyAccount.Active;
            this.chkUseWindowsAuthentication.Sensitive = !this.chkUseMyAccount.Active;
            this.txtUsername.Sensitive = !this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccount.Active;
            // The password can be edited only when none of the four options is ticked. The
            // visibility button and label follow the same state.
            this.txtPassword.Sensitive = !this.chkAlwaysAskPassword.Active && !this.chkUseWindowsAuthentication.Active && !this.chkUseOffice365Auth.Active && !this.chkUseMyAccount.Active;
            this.butPasswordVisibility.Sensitive = this.txtPassword.Sensitive;
            this.lblUserName.Sensitive = this.txtUsername.Sensitive;
            this.lblPassword.Sensitive = this.txtPassword.Sensitive;
            // Always ask password can be changed only while none of the three sign-in options is
            // ticked.
            this.chkAlwaysAskPassword.Sensitive = !this.chkUseWindowsAuthentication.Active && !this.chkUseMyAccount.Active && !this.chkUseOffice365Auth.Active;

            SOLROTIAMethod solrotiaMethod = CurrentSOLROTIAMethod;
            // The credential field and its browse button are usable only for the Default method.
            this.txtCredential.Sensitive = solrotiaMethod == SOLROTIAMethod.Default;
            this.butBrowseCredentials.Sensitive = solrotiaMethod == SOLROTIAMethod.Default;

            var certMode = CurrentCertificateMode;
            // The thumbprint label, field and browse button are shown only in ThumbPrint mode.
            this.lblCertificateThumbprint.Visible = certMode == ClientCertificateAuthentication.ThumbPrint;
            this.txtCertificateThumbprint.Visible = certMode == ClientCertificateAuthentication.ThumbPrint;
            this.butBrowseCertificate.Visible = certMode == ClientCertificateAuthentication.ThumbPrint;

            // Exactly one frame is visible for Default or NameFiltering; for any other method,
            // both frames are hidden.
            this.frameNameFiltering.Visible = solrotiaMethod == SOLROTIAMethod.NameFiltering;
            this.frameDefault.Visible = solrotiaMethod == SOLROTIAMethod.Default;
        }

        /// <summary>
        /// Builds a credential-mode data source from the widgets. Returns null when the user
        /// cancels a prompt or when a required username or password is missing; in the latter case
        /// the error has already been shown.
        /// </summary>
        private RDMSConnectionDataSource SetupDataSource(bool saveCertificate = false)
        {
            RDMSConnectionDataSource dataSource = new RDMSConnectionDataSource
            {
                Server = this.txtServer.Text,
                UseAzureADAuthentication = this.chkUseOffice365Auth.Active && this.chkUseOffice365Auth.Sensitive,
                UseWindowsAuthentication = this.chkUseWindowsAuthentication.Active && this.chkUseWindowsAuthentication.Sensitive,
                IsDVLSCredentialMode = true
            };

            string username;
            string password;

            // Use my account reads the user's stored settings. If both stored values are empty,
            // the settings dialog opens first, and a false result from it aborts with null.
            if (this.chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.SOLROTIAUsername) && string.IsNullOrEmpty(DataSourceManager.UserSettings.SOLROTIAPassword))
                {
                    if (!UIService.ShowSOLROTIAMyAccountSettings())
                    {
                        return null;
                    }
                }

                // The values are read again after the dialog, so anything entered there is picked
                // up.
                username = DataSourceManager.UserSettings.SOLROTIAUsername;
                password = DataSourceManager.UserSettings.SOLROTIAPassword;
            }
            else
            {
                username = this.txtUsername.Text;
                // With Always ask password ticked, the user is prompted on every call instead of
                // reading txtPassword.
                password = this.chkAlwaysAskPassword.Active ? UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_SOLROTIA) : this.txtPassword.Password;
            }

            // Any of the three sign-in options skips this username check.
            if (string.IsNullOrEmpty(username) && !this.chkUseMyAccount.Active && !this.chkUseOffice365Auth.Active && !this.chkUseWindowsAuthentication.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return null;
            }

            // The password is also not required when Always ask password is ticked, so an empty
            // answer to the prompt passes this check.
            if (string.IsNullOrEmpty(password) && !this.chkAlwaysAskPassword.Active && !this.chkUseMyAccount.Active && !this.chkUseOffice365Auth.Active && !this.chkUseWindowsAuthentication.Active)
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return null;
            }

            dataSource.UserName = username;
            dataSource.Password = password;

            // Only OnBrowseVault passes true; the credential browse sends no certificate settings.
            if (saveCertificate)
            {
                dataSource.ClientCertificateAuthentication = CurrentCertificateMode;
                dataSource.ClientCertificateThumbprint = this.txtCertificateThumbprint.Text;
            }

            return dataSource;
        }

        /// <summary>
        /// Needs both the vault name and repositoryId. Typing a vault name is not enough; the
        /// repository must come from LoadSettings or OnBrowseVault.
        /// </summary>
        private void OnBrowseCredentials(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(this.txtVault.Text) || string.IsNullOrEmpty(this.repositoryId))
            {
                UIManager.ShowErrorMessage(MsgResources.TheRepositoryIsRequired);
                return;
            }

            var dataSource = SetupDataSource();

            if (dataSource == null)
            {
                return;
            }

            try
            {
                // If repositoryId does not parse as a Guid, the method ends without opening a
                // window or showing a message.
                if (Guid.TryParse(this.repositoryId, out Guid repoId))
                {
                    SelectSOLROTIACredentialEntryWindow window = new SelectSOLROTIACredentialEntryWindow(dataSource, repoId);

                    // Cancelling destroys the window and leaves the earlier selection unchanged.
                    if (window.Run() != (int) ResponseType.Ok)
                    {
                        window.Destroy();
                        return;
                    }

                    // The name is for display; the id is what Save requires and stores.
                    this.txtCredential.Text = window.SelectedEntry.Name;
                    this.selectedConnectionId = window.SelectedEntry.Id.ToString();

                    window.Destroy();
                }
            }
            catch (Exception ex)
            {
                // A user cancel inside the exception is ignored quietly. Any other error is logged
                // and shown with the server error message followed by two blank lines and the
                // exception text.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }
                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// The finally block destroys the dialog on both the cancel path and the accept path.
        /// </summary>
        private void OnBrowseCertificate(object sender, EventArgs args)
        {
            SelectCertificateThumbprintWindow window = new SelectCertificateThumbprintWindow();

            try
            {
                if (window.Run() != (int) ResponseType.Ok)
                {
                    return;
                }

                this.txtCertificateThumbprint.Text = window.Thumbprint;
            }
            finally
            {
                window.Destroy();
            }
        }

        private void OnBrowseVault(object sender, EventArgs args)
        {
            // A server made only of whitespace counts as missing here.
            if (string.IsNullOrWhiteSpace(this.txtServer.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return;
            }

            RDMSConnectionDataSource dataSource = SetupDataSource(true);

            if (dataSource == null)
            {
                return;
            }

            try
            {
                // A null result means nothing was chosen, so the current repository is kept.
                RepositoryEntity entity = dataSource.SelectRepository(true);

                if (entity == null)
                {
                    return;
                }

                // The name and id are replaced together, so txtVault and repositoryId stay in
                // step.
                this.txtVault.Text = entity.Name;
                this.repositoryId = entity.IDString;
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    return;
                }
                LogManager.LogDebug(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Re-derives widget states after the checkbox changes.
        /// </summary>
        private void OnUseMyCredentials(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Widget states refresh first, so unticking still updates them. Only when the box is
        /// ticked does a temporary data source with just the server ask whether the server allows
        /// this sign-in. A negative answer only shows a warning, and the box stays ticked.
        /// </summary>
        private void OnUseOffice365Auth(object sender, EventArgs args)
        {
            SetControlStates();

            if (!this.chkUseOffice365Auth.Active)
            {
                return;
            }

            RDMSConnectionDataSource rdmsConnectionDataSource = new RDMSConnectionDataSource()
            {
                Server = this.txtServer.Text
            };

            if (!rdmsConnectionDataSource.AuthenticationWithAzureAD)
            {
                UIManager.ShowWarningMessage(MsgResources.UnableToConnectToTheServerOrAzureADAuthetnicationIsDisabledOnTheServerTheOptionMayNotWork);
            }
        }

        /// <summary>
        /// Re-derives the password field state.
        /// </summary>
        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Re-derives which other sign-in options stay usable.
        /// </summary>
        private void OnUseWindowsAuthentication(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Switches between the credential frame and the name-filter frame.
        /// </summary>
        private void OnSOLROTIAMethodChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Shows or hides the thumbprint widgets.
        /// </summary>
        private void OnCertificateModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
