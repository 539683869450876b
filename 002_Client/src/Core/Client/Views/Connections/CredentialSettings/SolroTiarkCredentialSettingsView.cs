/*
 * Provides an editor panel for one credential connection, tied through EditorForTypeDescriptor to
 * the SolroTiark credential resolver type. The constructor copies each stored credential setting
 * of the connection into Gtk widgets and fills combo stores from enums and from other credential
 * connections. Save validates through CanSave and writes the widget state back into
 * connection.Credentials. OnBrowseAccounts logs in with whichever credential source is selected,
 * lists safes, lets the user pick an account, and logs off again. The toggle and change handlers
 * keep dependent widgets sensitive or visible so that Save reads consistent state. The connection
 * field and selectedAccountID are shared by the constructor, Save and OnBrowseAccounts.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Gtk;

using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager;

using Client.Helpers;
using Client.Windows;
using Client.Windows.Select;

using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using Button = Gtk.Button;
using Widget = Gtk.Widget;

using Client.Views.Controls;

using Predicate = System.Predicate<Daldevel.RemoteDesktopManager.SolroTiarkDomainSearchMethod>;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(SolroTiarkCredentialResolverConnectionTypeDescriptor))]
    public class SolroTiarkCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Constants

        /// <summary>
        /// Every ListStore behind the combo boxes holds the displayed text in column 0 and the
        /// typed value (an enum or a Connection) in column 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;
        #endregion

        #region Fields

        [Builder.Object]
        private readonly Label lblTitle;
        [Builder.Object]
        private readonly Grid gridInvalidLicense;
        [Builder.Object]
        private readonly Image imgInvalidLicense;
        [Builder.Object]
        private readonly Notebook notebookSettings;
        //General
        [Builder.Object]
        private readonly Entry txtWebServiceURL;
        [Builder.Object]
        private readonly Entry txtVirtualDirectory;
        [Builder.Object]
        private readonly ComboBox cbVersion;
        [Builder.Object]
        private readonly ListStore storeVersion;
        [Builder.Object]
        private readonly ComboBox cbAuthenticationMode;
        [Builder.Object]
        private readonly ListStore storeAuthenticationMode;
        [Builder.Object]
        private readonly ComboBox cbAuthenticationCredentialMode;
        [Builder.Object]
        private readonly ListStore storeAuthenticationCredentialMode;
        [Builder.Object]
        private readonly CheckButton chkUseMyAccount;
        [Builder.Object]
        private readonly Entry txtUsername;
        /// <summary>
        /// Unlike the other widgets, this one is not filled by Autoconnect; the constructor wraps
        /// the builder's raw txtPassword object in a PasswordEntry.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        [Builder.Object]
        private readonly CheckButton chkAppendRSACodeToPassword;
        [Builder.Object]
        private readonly ComboBox cbRSASecurID;
        [Builder.Object]
        private readonly ListStore storeRSASecurID;
        [Builder.Object]
        private readonly CheckButton chkAlwaysPromptWithList;
        [Builder.Object]
        private readonly ComboBox cbAuthenticationCredentials;
        [Builder.Object]
        private readonly ListStore storeAuthenticationCredentials;
        [Builder.Object]
        private readonly Entry txtAccount;
        [Builder.Object]
        private readonly Button butBrowseAccounts;
        //Advanced
        [Builder.Object]
        private readonly ComboBox cbDomainSearchMethod;
        [Builder.Object]
        private readonly ListStore storeDomainSearchMethod;
        [Builder.Object]
        private readonly ComboBox cbDomainField;
        [Builder.Object]
        private readonly ListStore storeDomainField;
        [Builder.Object]
        private readonly Entry txtCustomDomainField;
        [Builder.Object]
        private readonly CheckButton chkAskForReason;
        [Builder.Object]
        private readonly CheckButton chkAskForTicketNumber;
        [Builder.Object]
        private readonly Entry txtTicketingSystem;

        [Builder.Object]
        private readonly SizeGroup sgAccountSettings;
        [Builder.Object]
        private readonly SizeGroup sgAuthenticationMode;
        [Builder.Object]
        private readonly SizeGroup sgCustom;

        /// <summary>
        /// The connection being edited. Its Credentials object is read in the constructor and
        /// overwritten by Save, so edits reach it only when Save returns true.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// ID of the chosen account, kept apart from txtAccount, which holds only the name. It is
        /// loaded from the stored credentials and replaced when the browse dialog returns Ok;
        /// typing in txtAccount does not change it.
        /// </summary>
        private string selectedAccountID;

        #endregion

        #region Constructors

        /// <summary>
        /// Public entry point; it creates a fresh builder so that every view instance owns its own
        /// widget tree.
        /// </summary>
        public SolroTiarkCredentialSettingsView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Calls Autoconnect first, so every Builder.Object field is bound before any widget is
        /// touched below.
        /// </summary>
        private SolroTiarkCredentialSettingsView(Connection credentialConnection, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The error image shows beside the invalid-license grid, whose visibility is set at
            // the end of the constructor.
            this.imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Custom).ToPixbuf();
            this.connection = credentialConnection;

            // The visibility button is built from the same builder and is not stored in a field;
            // the PasswordEntry on the next line receives the same button as a typed Button.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.connection };

            // Each predicate picks the combo row to make active by matching the stored credential
            // value.
            EnumHelper.PopulateLocalized<SolroTiarkDomainSearchMethod>(cbDomainSearchMethod, value => value == this.connection.Credentials.SolroTiarkDomainSearchMethod);
            EnumHelper.PopulateLocalized<SolroTiarkDomainField>(cbDomainField, value => value == this.connection.Credentials.SolroTiarkDomainField);
            // The active version comes from SolroTiarkManager.GetAPIVersion on the stored
            // credentials rather than from a single field. Legacy and Version91 are passed as
            // extra arguments to PopulateLocalized.
            EnumHelper.PopulateLocalized<SolroTiarkApiVersion>(cbVersion, value => value == SolroTiarkManager.GetAPIVersion(this.connection.Credentials), SolroTiarkApiVersion.Legacy, SolroTiarkApiVersion.Version91);
            // Relabels the Default row so it shows both names, e.g. "<Default text>
            // (<Version10_8_01 text>)". In Gtk Foreach, returning false moves on to the next row
            // and returning true stops the walk, so only the first Default row is changed.
            this.storeVersion.Foreach((model, path, iter) =>
            {
                if ((SolroTiarkApiVersion)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) != SolroTiarkApiVersion.Default)
                    return false;
                model.SetValue(iter, COMBOBOX_COLUMN_NAME, LocalizationManager.GetEnumText(SolroTiarkApiVersion.Default) + " (" + LocalizationManager.GetEnumText(SolroTiarkApiVersion.Version10_8_01) + ")");
                return true;
            });
            EnumHelper.PopulateLocalized<SolroTiarkAuthenticationMode>(cbAuthenticationMode, value => value == this.connection.Credentials.SolroTiarkAuthenticationMode);

            // Plain text and check values are copied straight from the credentials;
            // selectedAccountID is restored so that an unchanged account keeps its ID on Save.
            this.txtWebServiceURL.Text = this.connection.Credentials.SolroTiarkUrl;
            this.txtVirtualDirectory.Text = this.connection.Credentials.SolroTiarkVirtualDirectoryName;
            this.txtAccount.Text = this.connection.Credentials.SolroTiarkKeywords;
            this.selectedAccountID = this.connection.Credentials.SolroTiarkAccountID;
            this.chkAppendRSACodeToPassword.Active = this.connection.Credentials.SolroTiarkAppendRSASecurIDCodeToPassword;
            this.chkAlwaysPromptWithList.Active = this.connection.Credentials.SolroTiarkAlwaysPromptWithList;
            this.chkAskForReason.Active = this.connection.Credentials.SolroTiarkAskForReason;
            this.chkAskForTicketNumber.Active = this.connection.Credentials.SolroTiarkAskForTicket;
            this.txtTicketingSystem.Text = this.connection.Credentials.SolroTiarkTicketingSystem;

            //Load list of RDM AAM
            var AAMConnections = ConnectionManager.Connections.Where(conn => conn.ConnectionType == ConnectionType.CredentialConnection && conn.Credentials.CredentialType == CredentialResolverConnectionType.QuickConnectCredentialNoKey);
            // Only credential connections of type QuickConnectCredentialNoKey from
            // ConnectionManager.Connections are offered as the other connection. If there are
            // none, the combo stays empty and CanSave will reject the UseAnotherConnection mode.
            foreach (var AAMConnection in AAMConnections)
            {
                // The Connection object goes into the value column, so the AAMConnection property
                // can return it without a lookup.
                this.storeAuthenticationCredentials.AppendValues(AAMConnection.Name, AAMConnection);
            }

            //Load List of RDM RSA
            var RSAConnections = ConnectionManager.Connections.Where(conn => conn.ConnectionType == ConnectionType.CredentialConnection && conn.Credentials.CredentialType == CredentialResolverConnectionType.RSASecurID);
            // Fills the RSA combo with the RSASecurID credential connections and activates the one
            // whose ID string equals the stored SolroTiarkRSASecurIDConnectionID. If nothing
            // matches, no row is active and RSASecurIDConnection returns null.
            foreach (var RSAConnection in RSAConnections)
            {
                var rsaIter = this.storeRSASecurID.AppendValues(RSAConnection.Name, RSAConnection);
                if (RSAConnection.ID.ToString() == this.connection.Credentials.SolroTiarkRSASecurIDConnectionID)
                {
                    this.cbRSASecurID.SetActiveIter(rsaIter);
                }
            }

            // The credential mode is not stored directly but inferred. If the use-my-account flag,
            // a username or a password is stored, Provided is chosen; otherwise
            // UseAnotherConnection is chosen. For example, empty username and password with the
            // flag off selects UseAnotherConnection.
            if (this.connection.Credentials.SolroTiarkUseMyAccountSettings || !string.IsNullOrEmpty(this.connection.Credentials.SolroTiarkUsername) || !string.IsNullOrEmpty(this.connection.Credentials.SolroTiarkPassword))
            {
                EnumHelper.PopulateLocalized<SolroTiarkAuthenticationCredentialMode>(cbAuthenticationCredentialMode, value => value == SolroTiarkAuthenticationCredentialMode.Provided);
                this.txtUsername.Text = this.connection.Credentials.SolroTiarkUsername;
                this.txtPassword.Password = this.connection.Credentials.SolroTiarkPassword;
                // The checkbox ends up inactive when policy disables my-account settings, even if
                // the stored flag is true.
                this.chkUseMyAccount.Active = this.connection.Credentials.SolroTiarkUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            }
            else
            {
                EnumHelper.PopulateLocalized<SolroTiarkAuthenticationCredentialMode>(cbAuthenticationCredentialMode, value => value == SolroTiarkAuthenticationCredentialMode.UseAnotherConnection);
                // Activates the first AAM row whose connection ID string equals the stored
                // SolroTiarkAAMConnectionID. Rows without a Connection value are skipped, and
                // returning true stops the search.
                this.storeAuthenticationCredentials.Foreach((model, path, iter) =>
                {
                    Connection valueConnection = model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                    if (valueConnection == null)
                        return false;
                    if (valueConnection.ID.ToString() != this.connection.Credentials.SolroTiarkAAMConnectionID)
                        return false;
                    this.cbAuthenticationCredentials.SetActiveIter(iter);
                    return true;
                });
            }

            // Under this policy the checkbox is removed from its parent grid rather than hidden.
            // Save and OnBrowseAccounts still check the same policy flag, so the checkbox state
            // cannot enable the option.
            if(PolicyManager.Policy.DisableMyAccountSettings)
                (this.chkUseMyAccount.Parent as Grid)?.Remove(this.chkUseMyAccount);

            // The warning text is set on every run, but the grid holding it is shown only when the
            // product is not licensed. When unlicensed, the whole settings notebook is made
            // insensitive.
            this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductLicense.ProductTypes.SolroTiark, ProductLicense.ProductNames.SolroTiark);
            var isLicensed = RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SolroTiark, false); ;
            this.gridInvalidLicense.Visible = !isLicensed;
            this.notebookSettings.Sensitive = isLicensed;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the Connection in the value column of the active AAM row, or null when no row is
        /// active.
        /// </summary>
        private Connection AAMConnection
        {
            get
            {
                TreeIter treeIter;
                if (!this.cbAuthenticationCredentials.GetActiveIter(out treeIter))
                    return null;
                return this.storeAuthenticationCredentials.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection;
            }
        }

        /// <summary>
        /// Same lookup as AAMConnection but for the RSA combo; null means no RSA connection is
        /// chosen.
        /// </summary>
        private Connection RSASecurIDConnection
        {
            get
            {
                TreeIter treeIter;
                if (!this.cbRSASecurID.GetActiveIter(out treeIter))
                    return null;
                return this.storeRSASecurID.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) as Connection;
            }
        }

        /// <summary>
        /// Only two results are possible. If Version10_8_01 is selected it is returned; any other
        /// selection, or none, yields Default. For example, a selected Legacy row maps to Default
        /// here.
        /// </summary>
        private SolroTiarkApiVersion APIVersion
        {
            get
            {
                TreeIter treeIter;
                if (!this.cbVersion.GetActiveIter(out treeIter))
                    return SolroTiarkApiVersion.Default;
                return (SolroTiarkApiVersion)this.storeVersion.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkApiVersion.Version10_8_01 ? SolroTiarkApiVersion.Version10_8_01 : SolroTiarkApiVersion.Default;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns false without showing anything when a combo has no active row; validation
        /// messages come only from CanSave. Credential fields are written in order, so a failed
        /// combo lookup partway through leaves earlier assignments in place.
        /// </summary>
        public override bool Save()
        {
            // This tests the stored flag before it is updated from the checkbox further down, so
            // the safe name is cleared based on the previous setting.
            if (this.connection.Credentials.SolroTiarkAlwaysPromptWithList)
            {
                this.connection.Credentials.SolroTiarkSafeName = string.Empty;
            }

            if (!CanSave())
                return false;

            this.connection.Credentials.SolroTiarkUrl = this.txtWebServiceURL.Text;
            this.connection.Credentials.SolroTiarkVirtualDirectoryName = this.txtVirtualDirectory.Text;
            // Stores the collapsed value from APIVersion, so any selection other than
            // Version10_8_01 is saved as Default.
            this.connection.Credentials.SolroTiarkApiVersion = this.APIVersion;
            TreeIter authModeTreeIter;
            if (!this.cbAuthenticationMode.GetActiveIter(out authModeTreeIter))
                return false;
            this.connection.Credentials.SolroTiarkAuthenticationMode = (SolroTiarkAuthenticationMode)this.storeAuthenticationMode.GetValue(authModeTreeIter, COMBOBOX_COLUMN_VALUE);
            TreeIter authModeCredTreeIter;
            if (!this.cbAuthenticationCredentialMode.GetActiveIter(out authModeCredTreeIter))
                return false;
            // The two credential modes exclude each other. Choosing UseAnotherConnection clears
            // every provided-credential field, and Provided clears the AAM connection ID, so only
            // one mode's data stays stored.
            if ((SolroTiarkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(authModeCredTreeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkAuthenticationCredentialMode.UseAnotherConnection)
            {
                // An empty string is stored when no AAM row is active, although CanSave has
                // already rejected that case.
                this.connection.Credentials.SolroTiarkAAMConnectionID = this.AAMConnection?.ID.ToString() ?? string.Empty;
                this.connection.Credentials.SolroTiarkUseMyAccountSettings = false;
                this.connection.Credentials.SolroTiarkUsername = string.Empty;
                this.connection.Credentials.SolroTiarkPassword = string.Empty;
                this.connection.Credentials.SolroTiarkAppendRSASecurIDCodeToPassword = false;
                this.connection.Credentials.SolroTiarkRSASecurIDConnectionID = string.Empty;
            }
            else
            {
                // Username and password are saved only while their widgets are sensitive, so
                // values entered and then disabled are stored as empty strings.
                this.connection.Credentials.SolroTiarkUseMyAccountSettings = chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings;
                this.connection.Credentials.SolroTiarkUsername = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
                this.connection.Credentials.SolroTiarkPassword = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
                // The RSA connection ID is saved whenever a row is active, even when the append
                // check is off; the append flag itself also needs the checkbox to be sensitive.
                this.connection.Credentials.SolroTiarkAppendRSASecurIDCodeToPassword = chkAppendRSACodeToPassword.Sensitive && chkAppendRSACodeToPassword.Active;
                this.connection.Credentials.SolroTiarkRSASecurIDConnectionID = this.RSASecurIDConnection?.ID.ToString() ?? string.Empty;
                this.connection.Credentials.SolroTiarkAAMConnectionID = string.Empty;
            }
            // When always-prompt is on, the account name and ID are both cleared so that no fixed
            // account is stored alongside the prompt option.
            this.connection.Credentials.SolroTiarkKeywords = this.chkAlwaysPromptWithList.Active ? string.Empty : this.txtAccount.Text;
            this.connection.Credentials.SolroTiarkAccountID = this.chkAlwaysPromptWithList.Active ? string.Empty : this.selectedAccountID;

            this.connection.Credentials.SolroTiarkAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;

            TreeIter domainSearchMethodTreeIter;
            if (!this.cbDomainSearchMethod.GetActiveIter(out domainSearchMethodTreeIter))
                return false;
            this.connection.Credentials.SolroTiarkDomainSearchMethod = (SolroTiarkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(domainSearchMethodTreeIter, COMBOBOX_COLUMN_VALUE);
            TreeIter domainFieldTreeIter;
            if (!this.cbDomainField.GetActiveIter(out domainFieldTreeIter))
                return false;
            this.connection.Credentials.SolroTiarkDomainField = (SolroTiarkDomainField)this.storeDomainField.GetValue(domainFieldTreeIter, COMBOBOX_COLUMN_VALUE);
            this.connection.Credentials.SolroTiarkDomainCustomField = this.txtCustomDomainField.Text;
            this.connection.Credentials.SolroTiarkAskForReason = this.chkAskForReason.Active;
            this.connection.Credentials.SolroTiarkAskForTicket = this.chkAskForTicketNumber.Active;
            // The ticketing system text is kept only while asking for a ticket number is enabled;
            // otherwise an empty string is stored.
            this.connection.Credentials.SolroTiarkTicketingSystem = this.chkAskForTicketNumber.Active ? this.txtTicketingSystem.Text : string.Empty;

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees one message
        /// at a time. The license check comes first; the other checks read widget state only.
        /// </summary>
        private bool CanSave()
        {
            if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SolroTiark, true))
                return false;
            if (string.IsNullOrEmpty(this.txtWebServiceURL.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
                return false;
            }
            TreeIter authModeCredTreeIter;
            // No active credential-mode row fails silently, the same way Save does.
            if (!this.cbAuthenticationCredentialMode.GetActiveIter(out authModeCredTreeIter))
                return false;
            SolroTiarkAuthenticationCredentialMode authModeCred = (SolroTiarkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(authModeCredTreeIter, COMBOBOX_COLUMN_VALUE);
            if (authModeCred == SolroTiarkAuthenticationCredentialMode.UseAnotherConnection && this.AAMConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                return false;
            }
            // Username, password and RSA checks apply only to the Provided mode with
            // use-my-account off; with my-account on, those fields may stay empty.
            if (authModeCred == SolroTiarkAuthenticationCredentialMode.Provided && !this.chkUseMyAccount.Active)
            {
                if (string.IsNullOrEmpty(this.txtUsername.Text))
                {
                    UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
                if (string.IsNullOrEmpty(this.txtPassword.Password))
                {
                    UIManager.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
                if (this.chkAppendRSACodeToPassword.Active && this.RSASecurIDConnection == null)
                {
                    UIManager.ShowValidationMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                    return false;
                }
            }
            // An account name is required unless the list is always prompted. selectedAccountID is
            // not checked, so a typed name with an empty ID passes.
            if (string.IsNullOrEmpty(this.txtAccount.Text) && !this.chkAlwaysPromptWithList.Active)
            {
                UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                return false;
            }
            TreeIter domainSearchMethodTreeIter;
            TreeIter domainFieldTreeIter;
            // The custom field text is required only for this combination: search method
            // SelectField, domain field CustomizeProperty and empty text. If either combo has no
            // active row, the condition short-circuits and the check passes.
            if (string.IsNullOrEmpty(this.txtCustomDomainField.Text) && this.cbDomainSearchMethod.GetActiveIter(out domainSearchMethodTreeIter) && (SolroTiarkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(domainSearchMethodTreeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkDomainSearchMethod.SelectField
                && this.cbDomainField.GetActiveIter(out domainFieldTreeIter) && (SolroTiarkDomainField)this.storeDomainField.GetValue(domainFieldTreeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkDomainField.CustomizeProperty)
            {
                UIManager.ShowValidationMessage(MsgResources.YouMustEnterACustomDomainField);
                return false;
            }
            return true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Resolves a username and password from one of three sources, logs in to the web service,
        /// lists its safes and fills txtAccount and selectedAccountID from the chosen account.
        /// Every failure returns early, leaving the account fields unchanged.
        /// </summary>
        private void OnBrowseAccounts(object sender, EventArgs args)
        {
            string username, password;

            TreeIter treeIter;
            if (!this.cbAuthenticationCredentialMode.GetActiveIter(out treeIter))
                return;
            // The first source is another connection: its credential resolver is run, and its
            // resulting UserName and Password are used.
            if ((SolroTiarkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkAuthenticationCredentialMode.UseAnotherConnection)
            {
                var aamConnection = this.AAMConnection;
                if (aamConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                    return;
                }

                var credentialResolver = CredentialTypeManager.GetResolver(aamConnection.Credentials);
                if (credentialResolver == null)
                {
                    LogManager.LogDebug("AAM CredentialResolver was null.");
                    return;
                }

                try
                {
                    // A false result from Execute ends the browse silently. Exceptions are logged
                    // unless they are UserCancelConnectionException, which is ignored.
                    if (!credentialResolver.Execute(aamConnection))
                        return;
                }
                catch (Exception ex)
                {
                    if (!(ex is UserCancelConnectionException))
                        LogManager.LogDebug(ex);
                    return;
                }

                username = credentialResolver.UserName;
                password = credentialResolver.Password;
            }
            else if (this.chkUseMyAccount.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // The second source is my-account settings. When no username is stored yet, the
                // settings dialog is shown first, and cancelling it aborts the browse.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.SolroTiarkUsername))
                    if (!UIService.ShowSolroTiarkMyAccountSettings())
                        return;

                username = DataSourceManager.UserSettings.SolroTiarkUsername;
                password = DataSourceManager.UserSettings.SolroTiarkPassword;

                // When the my-account settings ask for an RSA code, the resolver of the stored RSA
                // connection is run and its Password is appended. For example, password "abc" with
                // resolver result "123456" gives "abc123456".
                if (DataSourceManager.UserSettings.SolroTiarkAppendRSASecurIDCodeToPassword && !string.IsNullOrEmpty(DataSourceManager.UserSettings.SolroTiarkRSASecurIDConnectionID))
                {
                    Connection RSAConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(DataSourceManager.UserSettings.SolroTiarkRSASecurIDConnectionID);
                    if (RSAConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                        return;
                    }

                    var credentialResolver = CredentialTypeManager.GetResolver(RSAConnection.Credentials);
                    if (credentialResolver == null)
                    {
                        LogManager.LogDebug("RSA CredentialResolver was null.");
                        return;
                    }

                    try
                    {
                        if (credentialResolver.Execute(RSAConnection))
                            password += credentialResolver.Password;
                        else
                            return;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UserCancelConnectionException))
                            LogManager.LogDebug(ex);
                        return;
                    }
                }
            }
            else
            {
                // The third source uses the entered username and password, with the same optional
                // RSA append step as the my-account branch but based on the connection chosen in
                // cbRSASecurID.
                username = this.txtUsername.Text;
                password = this.txtPassword.Password;

                if (this.chkAppendRSACodeToPassword.Active && !string.IsNullOrEmpty(this.RSASecurIDConnection?.ID.ToString()))
                {
                    Connection RSAConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(this.RSASecurIDConnection?.ID.ToString());
                    if (RSAConnection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                        return;
                    }

                    var credentialResolver = CredentialTypeManager.GetResolver(RSAConnection.Credentials);
                    if (credentialResolver == null)
                    {
                        LogManager.LogDebug("RSA CredentialResolver was null.");
                        return;
                    }

                    try
                    {
                        if (credentialResolver.Execute(RSAConnection))
                            password += credentialResolver.Password;
                        else
                            return;
                    }
                    catch (Exception ex)
                    {
                        if (!(ex is UserCancelConnectionException))
                            LogManager.LogDebug(ex);
                        return;
                    }
                }
            }

            // When the virtual directory entry is empty, "PasswordVault" is used for login, safe
            // listing and logoff, but it is not written into the entry.
            string virtualDirectory = !string.IsNullOrEmpty(this.txtVirtualDirectory.Text) ? this.txtVirtualDirectory.Text : "PasswordVault";
            TreeIter iter;
            if (!this.cbAuthenticationMode.GetActiveIter(out iter))
                return;
            var authenticationMode = (SolroTiarkAuthenticationMode)this.storeAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            // The token starts as null so the outer finally can tell whether Login returned a
            // value; logoff is attempted only when it did.
            string logonToken = null;
            try
            {
                logonToken = SolroTiarkManager.Login(this.txtWebServiceURL.Text, virtualDirectory, this.APIVersion, authenticationMode, username, password);
                // A null or empty token is reported as being unable to connect. An empty token is
                // still non-null, so the finally block calls Logoff for it.
                if (string.IsNullOrEmpty(logonToken))
                {
                    UIManager.ShowErrorMessage(MsgResources.SolroTiarkUnableToConnectToServer);
                    return;
                }

                var safes = SolroTiarkManager.GetAllSafes(this.txtWebServiceURL.Text, virtualDirectory, logonToken);
                // A null or empty safe array is reported as an error, and the dialog is not
                // opened.
                if (safes == null || safes.Length < 1)
                {
                    UIManager.ShowErrorMessage(MsgResources.SolroTiarkNoSafeCouldBeFound);
                    return;
                }

                // The dialog gets the token so it can query the server itself. It is destroyed in
                // the inner finally whether the user confirms, cancels or an exception occurs.
                var selectAccountWindow = new SelectSolroTiarkAccountWindow(safes, this.txtWebServiceURL.Text, virtualDirectory, logonToken);
                try
                {
                    if (selectAccountWindow.Run() != (int)ResponseType.Ok)
                        return;
                    // Both name and ID are taken from the same selection, keeping txtAccount and
                    // selectedAccountID consistent until the user edits the text.
                    this.txtAccount.Text = selectAccountWindow.SelectedAccount.Name;
                    this.selectedAccountID = selectAccountWindow.SelectedAccount.ID;
                }
                finally
                {
                    selectAccountWindow.Destroy();
                }
            }
            finally
            {
                // Logoff runs after the dialog closes and also on exceptions, using the same URL,
                // directory and API version as the login.
                if (logonToken != null)
                {
                    SolroTiarkManager.Logoff(this.txtWebServiceURL.Text, virtualDirectory, this.APIVersion, logonToken);
                }
            }
        }

        /// <summary>
        /// Opens the license purchase help page through TrackingManager with the CampaignHelp tag.
        /// </summary>
        private void OnInvalidLicenseHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl("https://redirect.example/buy-license", TrackingManager.CampaignHelp);
        }

        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            // An empty or null result from the generator means no password was produced, and the
            // current password is kept.
            string password = UIManager.ShowPasswordGenerator(true);

            if (string.IsNullOrEmpty(password))
                return;
            this.txtPassword.Password = password;
        }

        /// <summary>
        /// Domain fields apply only to the SelectField search method. The domain field combo is
        /// enabled just for that method, and the custom text entry is shown only when the field is
        /// also CustomizeProperty.
        /// </summary>
        private void OnDomainSearchMethodChange(object sender, EventArgs args)
        {
            TreeIter treeIter;
            if (!this.cbDomainSearchMethod.GetActiveIter(out treeIter))
                return;
            SolroTiarkDomainSearchMethod domainSearchMethod = (SolroTiarkDomainSearchMethod)this.storeDomainSearchMethod.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);

            this.cbDomainField.Sensitive = domainSearchMethod == SolroTiarkDomainSearchMethod.SelectField;
            // If no domain field row is active, the sensitivity above is still applied but the
            // visibility of the custom entry stays as it was.
            if (!this.cbDomainField.GetActiveIter(out treeIter))
                return;
            SolroTiarkDomainField domainField = (SolroTiarkDomainField)this.storeDomainField.GetValue(treeIter, COMBOBOX_COLUMN_VALUE);
            this.txtCustomDomainField.Visible = domainSearchMethod == SolroTiarkDomainSearchMethod.SelectField && domainField == SolroTiarkDomainField.CustomizeProperty;
        }

        /// <summary>
        /// Visibility here depends only on the domain field, not on the search method. Choosing
        /// CustomizeProperty shows the entry even when the method is not SelectField.
        /// </summary>
        private void OnDomainFieldChange(object sender, EventArgs args)
        {
            TreeIter treeIter;
            if (!this.cbDomainField.GetActiveIter(out treeIter))
                return;
            this.txtCustomDomainField.Visible = (SolroTiarkDomainField)this.storeDomainField.GetValue(treeIter, COMBOBOX_COLUMN_VALUE) == SolroTiarkDomainField.CustomizeProperty;
        }

        //My Account
        private void setSensitive(Widget widget) => widget.Sensitive = !this.chkUseMyAccount.Active;

        //Authentication Mode
        private void OnAppendRSASecurIDToggle(object sender, EventArgs args) => this.cbRSASecurID.Sensitive = this.chkAppendRSACodeToPassword.Active;
        /// <summary>
        /// Disables both the account entry and the browse button while the list is always prompted,
        /// matching Save, which then stores an empty account name and ID.
        /// </summary>
        private void OnAlwaysPromptListToggle(object sender, EventArgs args) => this.butBrowseAccounts.Sensitive = this.txtAccount.Sensitive = !this.chkAlwaysPromptWithList.Active;

        /// <summary>
        /// The ticketing system entry is editable only while ticket numbers are requested, matching
        /// Save, which otherwise stores an empty string.
        /// </summary>
        private void OnAskForTicketNumberToggle(object sender, EventArgs args) => this.txtTicketingSystem.Sensitive = this.chkAskForTicketNumber.Active;
        #endregion
    }
}
