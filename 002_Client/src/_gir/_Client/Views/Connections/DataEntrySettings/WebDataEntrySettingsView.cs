/*
 * Binds a GTK settings panel to the web data-entry fields of a connection, loading the stored
 * values into the widgets and writing them back in Save. The constructor builds the widgets, then
 * LoadSettings fills them, then SetControlStates sets which controls are visible. The credential
 * source is picked from a mode combo box. Each mode maps to either a fixed ID string or the ID of
 * a credential chosen from a list, and GetCredentialSource performs the reverse mapping when
 * loading. Changing the mode or the chosen credential reruns SetControlStates. The buttons open
 * dialogs that edit further DataEntry fields in place on the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.DataEntrySettings
{
	
    /// <summary>
    /// Registers this view as the editor for the web data-entry connection type descriptor, so the
    /// view is found by that attribute rather than constructed by name.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryWebConnectionTypeDescriptor))]
    public class WebDataEntrySettingsView : BaseConnectionSettingsView
    {
	    /// <summary>
	    /// Index of the model column that holds the value object. Column 0 holds the display text,
	    /// as LoadCredentials shows when it appends (cred.NameFull, cred).
	    /// </summary>
	    private const int COMBOBOX_COLUMN_VALUE = 1;
	    
        /// <summary>
        /// Widgets marked Builder.Object are filled in by builder.Autoconnect in the constructor.
        /// They are null until that call runs.
        /// </summary>
        [Builder.Object] private readonly Box boxCreds;
        [Builder.Object] private readonly Label butCredentialDynamicValue;
        [Builder.Object] private readonly Button butEquivalentUrl;
        [Builder.Object] private readonly Button butNavigate;
        [Builder.Object] private readonly Button butSecurityQuestions;
        [Builder.Object] private readonly Button butMoreSettings;
        [Builder.Object] private readonly Button butClearCredentialDynamicValue;
        [Builder.Object] private readonly Button butCredentialSettings;
        [Builder.Object] private readonly ComboBox cbCredentials;
        [Builder.Object] private readonly ComboBox cbCredentialMode;
        [Builder.Object] private readonly Entry txtUserVaultSearch;
        [Builder.Object] private readonly Entry txtWebsite;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly CheckButton chkEnableBrowserExtensionLink;
        [Builder.Object] private readonly ComboBox cbCompareType;
        [Builder.Object] private readonly ListStore compareTypeStore;
        [Builder.Object] private readonly Entry txtRegex;
        [Builder.Object] private readonly SizeGroup sgRegex;
        [Builder.Object] private readonly SizeGroup sgSpecificCred;
        /// <summary>
        /// Wraps the raw password widget in the constructor and is set and read through its
        /// Password property.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Recovery codes read from MetaInformation in LoadSettings and written back unchanged in
        /// Save. No control in this view edits them.
        /// </summary>
        private RecoveryCodeItem[] otpRecoveryCodes;
        private bool hasResolvedOTPCodes;

        /// <summary>
        /// The connection being edited. Save and the dialog handlers write into its DataEntry
        /// directly, so dialogs accepted with Ok change it even if Save is never called.
        /// </summary>
        private readonly Connection connection;

        public WebDataEntrySettingsView(Connection connection): this(connection, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Autoconnect must run first so the Builder.Object fields exist before Translate,
        /// LoadSettings and SetControlStates touch them.
        /// </summary>
        private WebDataEntrySettingsView(Connection connection, Builder builder):base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            // The visibility button and the strength entry are built over their widgets but are
            // not kept in fields. Only txtPassword is stored, because Save and LoadSettings read
            // and write it.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.connection };
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

            // Loads values before SetControlStates so the visibility rules see the stored
            // credential mode, not an empty combo box.
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// Working copies of the dynamic value and its description. LoadCredentials fills them from
        /// DataEntry, the dynamic-value link and clear button change them, and SaveCredential
        /// writes them back only for the two list-based modes.
        /// </summary>
        private string CredentialDynamicDescription { get; set; }
        private string CredentialDynamicValue { get; set; }

        private CredentialSourceMode CurrentCredentialSourceMode
        {
            get
            {
                // With no active row in the mode combo box this falls back to UsernameVault, so
                // callers always get a mode.
                return cbCredentialMode.GetActiveIter(out TreeIter iter)
                ? (CredentialSourceMode)cbCredentialMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                : CredentialSourceMode.UsernameVault;
            }
        }

        /// <summary>
        /// Returns the Connection stored in the value column of the selected row, or null when
        /// nothing is selected.
        /// </summary>
        private Connection CurrentCredential
        {
            get
            {
	            if (!cbCredentials.GetActiveIter(out TreeIter iter))
	            {
		            return null;
	            }

	            return cbCredentials.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
            }
        }

        /// <summary>
        /// Maps the current mode to the ID string that SaveCredential stores. Fixed modes return a
        /// fixed string. None returns empty. Any other mode, including CredentialRepository, falls
        /// to the default and returns the selected credential's ID, or null if none is selected.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (CurrentCredentialSourceMode)
                {
                    case CredentialSourceMode.None:
                        return string.Empty;
                    case CredentialSourceMode.Credential:
                        return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    case CredentialSourceMode.CredentialDataEntry:
                    case CredentialSourceMode.CustomCredentialDataEntry:
                        return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    case CredentialSourceMode.MyPersonalCredential:
                        return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    case CredentialSourceMode.CredentialDataEntryMyPersonalCredential:
                        return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    case CredentialSourceMode.SelectionCredentialInCredentialRepository:
                        return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    case CredentialSourceMode.UsernameVault:
                        return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    case CredentialSourceMode.CredProbe:
                        return "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                    default:
                        return CurrentCredential?.ID.ToString();
                }
            }
        }
        
        /// <summary>
        /// Writes the widget values into connection.DataEntry and returns false only when no
        /// compare type is selected. All other fields have already been written by then.
        /// </summary>
        public override bool Save()
        {
	        // When the data entry has no StandaloneWeb type info, the username, domain and
	        // password widgets are cleared and the browser-extension link is forced on before the
	        // copy below. Those blanks are then what gets saved, along with the three HTML element
	        // names cleared here.
	        if (connection.DataEntry.ConnectionTypeInfos.FirstOrDefault(
		        typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.StandaloneWeb) == null)
	        {
		        txtUsername.Text = string.Empty;
		        txtDomain.Text = string.Empty;
		        txtPassword.Password = string.Empty;
		        chkEnableBrowserExtensionLink.Active = true;
		        connection.DataEntry.WebPasswordHtmlElementName = string.Empty;
		        connection.DataEntry.WebUsernameHtmlElementName = string.Empty;
		        connection.DataEntry.WebSubmitHtmlElementName = string.Empty;
	        }

	        connection.DataEntry.Url = txtWebsite.Text;
	        connection.MetaInformation.OTPRecoveryCodes = otpRecoveryCodes;
            connection.DataEntry.WebUserName = txtUsername.Text;
            connection.DataEntry.WebDomain = txtDomain.Text;
            connection.DataEntry.WebPassword = txtPassword.Password;
            connection.DataEntry.WebEnableWebBrowserExtension = chkEnableBrowserExtensionLink.Active;
            connection.DataEntry.WebRegularExpression = txtRegex.Text;
            // Must run after the WebUserName, WebDomain and WebPassword assignments, because
            // SaveCredential blanks them again whenever a credential ID is set.
            SaveCredential(); 

            if (!cbCompareType.GetActiveIter(out TreeIter iter))
            {
	            return false;
            }

            // Reads from compareTypeStore directly, so the ListStore backing cbCompareType is
            // assumed to be that store.
            connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb = (BrowserExtensionLinkerCompareType)compareTypeStore.GetValue(iter, COMBOBOX_COLUMN_VALUE);

            return true;
        }

        /// <summary>
        /// Keeps the navigation and dialog buttons usable in view-only mode. The dialogs they open
        /// receive IsViewMode themselves.
        /// </summary>
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            butNavigate.Sensitive = true;
            butEquivalentUrl.Sensitive = true;
            butMoreSettings.Sensitive = true;
            butSecurityQuestions.Sensitive = true;
        }

        /// <summary>
        /// Resets every credential-reference field first, so switching modes never leaves values
        /// from the previous mode behind. Modes without a case here, such as None or the SmartLink
        /// entries, end with all of these fields empty.
        /// </summary>
        private void SaveCredential()
        {
            connection.DataEntry.CredentialConnectionID = string.Empty;
            connection.DataEntry.PersonalConnectionID = string.Empty;
            connection.DataEntry.CredentialDynamicValue = string.Empty;
            connection.DataEntry.CredentialDynamicDescription = string.Empty;
            connection.DataEntry.PrivateVaultSearchString  = string.Empty;
            switch (CurrentCredentialSourceMode)
            {
                case CredentialSourceMode.Credential:
                    connection.DataEntry.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                case CredentialSourceMode.MyPersonalCredential:
                    connection.DataEntry.CredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                // In this mode the fixed ID goes into CredentialConnectionID and the chosen
                // personal credential's ID goes into PersonalConnectionID. Both are needed when
                // the settings are reloaded.
                case CredentialSourceMode.CredentialDataEntryMyPersonalCredential:
	                
	                connection.DataEntry.CredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";

	                connection.DataEntry.PersonalConnectionID = CurrentCredential?.ID.ToString() ?? string.Empty;
	                connection.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
	                connection.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
	                break;
                case CredentialSourceMode.CredentialDataEntry:
                case CredentialSourceMode.CustomCredentialDataEntry:
                    connection.DataEntry.CredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    break;
                case CredentialSourceMode.UsernameVault:
                    connection.DataEntry.CredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                case CredentialSourceMode.SelectionCredentialInCredentialRepository:
                    connection.DataEntry.CredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    // Only this mode keeps the vault search text. Every other mode saves it as
                    // empty.
                    connection.DataEntry.PrivateVaultSearchString = txtUserVaultSearch.Text;
                    break;
                case CredentialSourceMode.CredentialRepository:
                    // The getter's default branch yields the selected credential's ID here. With
                    // no selection it is null, which the IsNullOrEmpty check below treats like
                    // empty.
                    connection.DataEntry.CredentialConnectionID = CredentialConnectionID;
                    connection.DataEntry.CredentialDynamicValue = CredentialDynamicValue;
	                connection.DataEntry.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
            }

            // A credential reference overrides the typed-in login, so the direct username, domain
            // and password are cleared whenever any credential ID was stored.
            if (!string.IsNullOrEmpty(connection.DataEntry.CredentialConnectionID))
            {
                connection.DataEntry.WebUserName = string.Empty;
                connection.DataEntry.WebDomain = string.Empty;
                connection.DataEntry.WebPassword = string.Empty;
            }
        }

        /// <summary>
        /// Refills cbCredentials for the current mode. CredentialRepository lists shared
        /// credentials, and every other mode lists personal ones.
        /// </summary>
        private void LoadCredentials()
        {
	        CredentialSourceMode mode = CurrentCredentialSourceMode;

	        ListStore store = cbCredentials.Model as ListStore;
	        store?.Clear();

	        List<Connection> credentials = mode == CredentialSourceMode.CredentialRepository
		        ? UIHelper.GetAvailableCredentials()
		        : UIHelper.GetAvailablePersonalCredentials();

	        // Picks which stored ID identifies the previously saved choice. It is
	        // PersonalConnectionID in the personal-credential mode and CredentialConnectionID
	        // otherwise.
	        Predicate<Connection> selectTargetPredicate = mode == CredentialSourceMode.CredentialDataEntryMyPersonalCredential
		        ? (Predicate<Connection>) (cred => cred.ID.ToString() == connection.DataEntry.PersonalConnectionID)
		        : cred => cred.ID.ToString() == connection.DataEntry.CredentialConnectionID;
	        
	        // The first row is always selected so the combo box is never empty-selected. Each
	        // later row matching the predicate is then selected, so the last match wins. For
	        // example, with [A, B, C] and a stored ID equal to B's, A is selected, then B, and C
	        // is skipped.
	        bool isFirst = true;

	        foreach (Connection cred in credentials)
	        {
		        // If the model is not a ListStore nothing is appended, and the zero iterator is
		        // still passed to SetActiveIter.
		        TreeIter iter = store?.AppendValues(cred.NameFull, cred) ?? TreeIter.Zero;

		        if (!isFirst && !selectTargetPredicate(cred))
		        {
			        continue;
		        }

		        cbCredentials.SetActiveIter(iter);
		        isFirst = false;
	        }

	        // Restores the stored dynamic value after the list is filled. A reload after a mode
	        // change therefore replaces any value picked but not yet saved.
	        CredentialDynamicValue = connection.DataEntry.CredentialDynamicValue;
	        CredentialDynamicDescription = connection.DataEntry.CredentialDynamicDescription;
        }

        /// <summary>
        /// Builds the list of modes offered in cbCredentialMode from data-source and privacy
        /// conditions, then selects the mode derived from the stored credential ID.
        /// </summary>
        private void LoadSettings()
        {
            List<CredentialSourceMode> whiteList = new List<CredentialSourceMode>();

			whiteList.Add(CredentialSourceMode.Credential);
            if (!ConnectionManager.DataSource.SupportMyPersonalCredentials)
            {
	            whiteList.Add(CredentialSourceMode.MyPersonalCredential);
            }
			whiteList.Add(CredentialSourceMode.CredentialDataEntry);
			whiteList.Add(CredentialSourceMode.SmartLink);
			whiteList.Add(CredentialSourceMode.SmartLink2);
			whiteList.Add(CredentialSourceMode.SmartLink3);
			whiteList.Add(CredentialSourceMode.HashicorpVault);
			whiteList.Add(CredentialSourceMode.CredProbe);
			// Vault selection is offered for private connections, or whenever private connections
			// are not supported.
			if (connection.IsPrivate || !PrivateConnectionManager.IsSupported())
			{
				whiteList.Add(CredentialSourceMode.SelectionCredentialInCredentialRepository);
			}
            if (connection.IsPrivate || (connection.Parent != null && connection.Parent.IsPrivate))
            {
                if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                {
	                whiteList.Add(CredentialSourceMode.CredentialRepository);
                }
            }
            // The personal-credential data entry mode is offered only on non-private connections.
            if (!connection.IsPrivate)
            {
                whiteList.Add(CredentialSourceMode.CredentialDataEntryMyPersonalCredential);
            }
            // Derives the mode from the stored ID. An empty ID selects None, and an ID matching no
            // fixed string is treated as a CredentialRepository selection.
            CredentialSourceMode credMode = GetCredentialSource(connection.DataEntry.CredentialConnectionID);

            EnumHelper.PopulateLocalized(cbCredentialMode, value => value == credMode, whiteList.ToArray());

            txtWebsite.Text = connection.DataEntry.Url;
            otpRecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
            
            txtUsername.Text = connection.DataEntry.WebUserName;
            txtDomain.Text = connection.DataEntry.WebDomain;
            txtPassword.Password = connection.DataEntry.WebPassword;
            chkEnableBrowserExtensionLink.Active = connection.DataEntry.WebEnableWebBrowserExtension;
            txtUserVaultSearch.Text = connection.DataEntry.PrivateVaultSearchString ?? string.Empty;
            // Selects the compare type stored on the data entry. Save reads it back from the same
            // combo box.
            EnumHelper.PopulateLocalized<BrowserExtensionLinkerCompareType>(cbCompareType, value => value == connection.DataEntry.BrowserExtensionLinkerCompareTypeWeb);
            txtRegex.Text = connection.DataEntry.WebRegularExpression;
            
        }

        /// <summary>
        /// Lets the user pick a credential in a dialog, then selects the row with the same ID in
        /// cbCredentials. It returns early if the dialog is cancelled, the model is not a
        /// ListStore, or the pick is already selected.
        /// </summary>
        private void BrowseCredentials()
        {
	        // Browses the data-source engine's credentials in CredentialRepository mode and the
	        // private vault's otherwise, matching the lists LoadCredentials fills.
	        Connection result = ActionManager.BrowseCredentials(CurrentCredentialSourceMode == CredentialSourceMode.CredentialRepository
		        ? EngineCurrencyManager.DataSourceEngine.CredentialsAndCredentialDataEntries
		        : EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);

	        if (result == null)
	        {
		        return;
	        }

	        if (!(cbCredentials.Model is ListStore store))
	        {
		        return;
	        }

	        if (cbCredentials.GetActiveIter(out TreeIter prevIter))
	        {
		        Connection prevConnection = (Connection) store.GetValue(prevIter, COMBOBOX_COLUMN_VALUE);

		        if (result.ID == prevConnection.ID)
		        {
			        return;
		        }
	        }

	        int i = 0;
	        // Walks the rows by index until IterNthChild fails. If the picked credential is not in
	        // the list, nothing changes.
	        while (store.IterNthChild(out TreeIter iter, i++))
	        {
		        Connection connection = (Connection) store.GetValue(iter, COMBOBOX_COLUMN_VALUE);

		        if (result.ID != connection.ID)
		        {
			        continue;
		        }

		        cbCredentials.SetActiveIter(iter);
		        return;
	        }
        }

        /// <summary>
        /// Reverse of the mapping in CredentialConnectionID. Two different ID strings both map to
        /// CustomCredentialDataEntry. Any non-empty unknown ID is taken to be a specific
        /// credential's ID and yields CredentialRepository.
        /// </summary>
        private CredentialSourceMode GetCredentialSource(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return CredentialSourceMode.None;
            }

            switch (id)
            {
                case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
                    return CredentialSourceMode.Credential;
                case "E2CC9029-CA3A-4308-BA54-16D5029BC8ED":
                case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
                    return CredentialSourceMode.CustomCredentialDataEntry;
                case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
                    return CredentialSourceMode.MyPersonalCredential;
                case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
                    return CredentialSourceMode.UsernameVault;
                case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
                    return CredentialSourceMode.CredentialDataEntryMyPersonalCredential;
                case "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE":
                    return CredentialSourceMode.CredProbe;
                case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
                    return CredentialSourceMode.SelectionCredentialInCredentialRepository;
                default:
                    return CredentialSourceMode.CredentialRepository;
            }
        }

        /// <summary>
        /// Sets which credential widgets show for the current mode and selection. It runs after
        /// load, after mode or credential changes, and after the dynamic value is set or cleared.
        /// </summary>
        private void SetControlStates()
        {
            // Hidden first, then shown again below only when a description exists and dynamic
            // values are supported.
            butClearCredentialDynamicValue.Visible = false;
            CredentialSourceMode mode = CurrentCredentialSourceMode;
            sgSpecificCred.Widgets.ForEach(widget =>
            {
                // The widgets in sgSpecificCred, which hold the typed-in login fields, are shown
                // only when no credential source is chosen.
                widget.Visible = mode == CredentialSourceMode.None; 
            });
            Connection credential = CurrentCredential;
            if (credential == null)
            {
                // With no selected credential the dynamic-value link keeps whatever visibility it
                // had. OnCredentialModeChanged hides it before calling here.
                return;
            }
            // Dynamic values apply only to the two list-based modes. In repository mode the check
            // uses the selected credential's ID via CredentialConnectionID. In the personal mode
            // it uses the selected credential's ID with the extra true argument.
            bool isSupportDynamicValue = mode == CredentialSourceMode.CredentialRepository && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID)
                                            || mode == CredentialSourceMode.CredentialDataEntryMyPersonalCredential && CredentialTypeManager.SupportCredentialDynamicValue(credential.ID.ToString(), true);
            
	        butCredentialDynamicValue.Visible = isSupportDynamicValue;
	        
	        string linkText = Daldevel.RemoteDesktopManager.Properties.UIResources.butCredentialDynamicValue;
	        
	        if (!string.IsNullOrEmpty(CredentialDynamicDescription) && isSupportDynamicValue)
	        {
		        linkText = CredentialDynamicDescription;
		        butClearCredentialDynamicValue.Visible = true;
	        }
	        
	        // The label is rendered as a link so it can be clicked. Activation is handled by
	        // OnCredentialDynamicParameter, so the href value is never opened.
	        butCredentialDynamicValue.Markup = "<a href=\"dummy\">" + linkText + "</a>";
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator(true, null);
            // Keeps the current password when the generator returns null or empty, for example
            // when it is cancelled.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void OnCredentialModeChanged(object sender, EventArgs args)
        {
            CredentialSourceMode mode = CurrentCredentialSourceMode;

            // The credential list is needed only for the two modes that point at a specific
            // credential.
            cbCredentials.Visible = mode == CredentialSourceMode.CredentialRepository
                || mode == CredentialSourceMode.CredentialDataEntryMyPersonalCredential;
            
            txtUserVaultSearch.Visible = mode == CredentialSourceMode.SelectionCredentialInCredentialRepository;
                        
            butCredentialSettings.Visible = mode == CredentialSourceMode.MyPersonalCredential
                || mode == CredentialSourceMode.Credential
                || mode == CredentialSourceMode.CredentialRepository 
                || mode == CredentialSourceMode.CredentialDataEntryMyPersonalCredential;
            
            butCredentialDynamicValue.Visible = false;

            // The container is hidden when neither of its two inputs is visible, so no empty row
            // is left.
            boxCreds.Visible = cbCredentials.Visible || txtUserVaultSearch.Visible;

            // Reloads the list only for the list-based modes. LoadCredentials picks shared or
            // personal credentials from the mode.
            if (mode == CredentialSourceMode.CredentialRepository || mode == CredentialSourceMode.CredentialDataEntryMyPersonalCredential)
            {
	            LoadCredentials();
            }

            SetControlStates();
        }

        private void OnCredentialChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// The settings button browses the list in the list-based modes and opens an editor in the
        /// embedded or personal modes. In other modes it does nothing, and OnCredentialModeChanged
        /// hides it then.
        /// </summary>
        private void OnCredentialSettings(object sender, EventArgs args)
        {
            switch (CurrentCredentialSourceMode)
            {
                case CredentialSourceMode.CredentialRepository:
                case CredentialSourceMode.CredentialDataEntryMyPersonalCredential:
                    BrowseCredentials();
                    break;
                case CredentialSourceMode.Credential:
                    EditEmbeddedCredentialEntry();
                    break;
                case CredentialSourceMode.MyPersonalCredential:
                    ActionManager.EditMyPersonalCredentials();
                    break;
            }
        }

        /// <summary>
        /// ConnectBefore makes this handler run before the label's default link handling.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnCredentialDynamicParameter(object sender, ActivateLinkArgs args)
        {
	        CredentialDynamicParameterBrowseResult result;
	        // Matches the fixed ID returned for the personal-credential data entry mode. In that
	        // case the credential is looked up in the private vault by the selected row's ID.
	        // Otherwise it is looked up in the data source by CredentialConnectionID.
	        if (CredentialConnectionID == "245A4245-48E7-4DF5-9C4C-11861D8E1F81")
	        {
		        result = CredentialTypeManager.BrowseDynamicValue(
			        connection,
			        EngineCurrencyManager.PrivateVaultEngine.FindConnection(CurrentCredential?.ID.ToString() ?? string.Empty),
			        CredentialDynamicValue,
			        CredentialDynamicDescription);
	        }
	        else
	        {
		        result = CredentialTypeManager.BrowseDynamicValue(
			        connection, 
			        EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID),
			        CredentialDynamicValue,
			        CredentialDynamicDescription);
	        }
	        
	        // A null or unaccepted result leaves the current value and description unchanged.
	        if (result == null || !result.Result)
	        {
		        return;
	        }
	        
	        CredentialDynamicValue = result.Value;
	        CredentialDynamicDescription = result.Description;
	        
	        // Refreshes the link text so the new description shows and the clear button appears.
	        SetControlStates();
        }

        /// <summary>
        /// Clears only the working copies. DataEntry changes when Save runs SaveCredential.
        /// </summary>
        private void OnClearCredentialDynamicValue(object sender, EventArgs args)
        {
	        CredentialDynamicValue = string.Empty;
	        CredentialDynamicDescription = string.Empty;
	        SetControlStates();
        }

        /// <summary>
        /// Edits the credentials embedded in the connection through a clone typed as a credential
        /// entry. The result is copied back only when the editor is accepted.
        /// </summary>
        private void EditEmbeddedCredentialEntry()
        {
            Connection connectionCredential = connection.Clone(true, false);
            connectionCredential.ConnectionType = ConnectionType.CredentialEntry;
            // Empty embedded credentials have no credential type yet, so the user first picks one
            // in the add-connection window. Cancelling that window ends the edit before any editor
            // opens.
            if (connection.Credentials.IsEmptyEmbeddedCredentials)
            {
                var addConnectionWindow = new AddConnectionWindow()
                {
                    AddConnectionType = AddConnectionType.CredentialEntry
                };
                try
                {
                    if ((ResponseType)addConnectionWindow.Run() != ResponseType.Accept)
                    {
                        return;
                    }
                    connectionCredential.Credentials.CredentialType = addConnectionWindow.SelectedConnection.Credentials.CredentialType;
                    connectionCredential.Credentials.ConnectionSubType = addConnectionWindow.SelectedConnection.Credentials.ConnectionSubType;
                }
                finally
                {
                    // The finally blocks destroy each window on every path, including the early
                    // returns on cancel.
                    addConnectionWindow.Destroy();
                }
            }
            BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(connectionCredential, ConnectionEditMode);
            try
            {
                if ((ResponseType)window.Run() != ResponseType.Accept)
                {
	                return;
                }
                
                // Replaces the connection's credentials object with the clone's, which the
                // accepted editor has modified.
                connection.Credentials = connectionCredential.Credentials;
            }
            finally
            {
                window.Destroy();
            }
        }

        private void OnVisitWebsite(object sender, EventArgs args)
        {
            // Opens whatever text is currently in the website field, even if it has not been
            // saved.
            WebBrowserService.OpenBrowser(txtWebsite.Text);
        }

        private void OnEquivalentUrls(object sender, EventArgs args)
        {
	        EquivalentUrlsWindow equivalentUrlsWindow = new EquivalentUrlsWindow(connection.DataEntry.EquivalentUrlItems, IsViewMode);
            ResponseType response = (ResponseType) equivalentUrlsWindow.Run();
            // The URL list is written back only on Ok. Any other response discards the edits, and
            // the window is destroyed either way.
            if (response == ResponseType.Ok)
            {
	            connection.DataEntry.EquivalentUrlItems = equivalentUrlsWindow.EquivalentUrlItems;
            }

            equivalentUrlsWindow.Destroy();
        }

        private void OnSecurityQuestions(object sender, EventArgs args)
        {
            // The dialog gets the connection itself, so any changes it makes apply directly. Its
            // response is not checked here.
            var securityQuestionsWindow = new WebDataEntrySecurityQuestionsWindow(connection, IsViewMode);
            securityQuestionsWindow.Run();
            securityQuestionsWindow.Destroy();
        }

        private void OnMoreSettings(object sender, EventArgs args)
        {
	        // Seeds the advanced window with the current HTML element names and browser. On Ok all
	        // of them and the custom autofill items are copied back together.
	        var window = new WebDataEntryAdvancedSettingsWindow(connection.DataEntry.CustomAutoFillHtmlItems, connection, IsViewMode)
	        {
		        WebBrowser = connection.DataEntry.WebBrowserApplication,
		        FormID = connection.DataEntry.WebFormIdHtmlElementName,
		        Username = connection.DataEntry.WebUsernameHtmlElementName,
		        Domain = connection.DataEntry.WebDomainHtmlElementName,
		        Password = connection.DataEntry.WebPasswordHtmlElementName,
		        OneTimePassword = connection.DataEntry.WebOTPHtmlElementName,
		        Submit = connection.DataEntry.WebSubmitHtmlElementName,
	        };

            if ((ResponseType)window.Run() == ResponseType.Ok)
            {
                connection.DataEntry.WebBrowserApplication = window.WebBrowser;
	            connection.DataEntry.WebFormIdHtmlElementName = window.FormID;
	            connection.DataEntry.WebUsernameHtmlElementName = window.Username;
	            connection.DataEntry.WebDomainHtmlElementName = window.Domain;
	            connection.DataEntry.WebPasswordHtmlElementName = window.Password;
                connection.DataEntry.WebOTPHtmlElementName = window.OneTimePassword;
	            connection.DataEntry.WebSubmitHtmlElementName = window.Submit;
                connection.DataEntry.CustomAutoFillHtmlItems = window.CustomControlItems;
            }

            window.Destroy();
        }
    }
}
