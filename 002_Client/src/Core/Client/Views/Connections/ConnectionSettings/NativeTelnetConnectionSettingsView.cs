/*
 * Builds a GTK settings page for a telnet-style terminal connection and moves values between its
 * widgets and the Terminal settings object of one Connection. The constructor fills the widgets
 * from the builder, LoadSettings copies the stored settings into them, and SetControlStates
 * enables, disables, shows or hides controls from the current choices. Save checks the required
 * fields and writes everything back, returning false without changing the connection when a check
 * fails. The port and proxy port numbers live in two fields because their buttons only show a
 * label. OptionChanged takes changes sent by other pages, and OnHostChanged sends host edits out
 * through OptionChangeManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
    /// <summary>
    /// The attribute ties this view to NativeTelnetConnectionTypeDescriptor; it is the editor used
    /// for connections described by that type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor))]
    public class NativeTelnetConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Port shown as the button's default label; 23 is the standard telnet port. LoadSettings
        /// and the port handlers print a number on butPort only when the port differs from this
        /// value.
        /// </summary>
        private const int DEFAULT_PORT = 23;
        /// <summary>
        /// Default for the proxy port button, handled the same way as DEFAULT_PORT but for
        /// butProxyPort.
        /// </summary>
        private const int DEFAULT_PROXY_PORT = 80;
        /// <summary>
        /// Model column that every Current* getter reads to get the enum value, or the Connection
        /// in the credential combo, for the active row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Label lblHost;
        [Builder.Object] private readonly Label lblUserName;
        [Builder.Object] private readonly Label lblPassword;
        [Builder.Object] private readonly Label lblPasswordAgoValue;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtExpectedUserPrompt;
        [Builder.Object] private readonly Entry txtExpectedPasswordPrompt;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly Button butPort;
        [Builder.Object] private readonly Button butPortGenerator;
        [Builder.Object] private readonly Button butPasswordGenerator;
        [Builder.Object] private readonly Button butRevealPassword;
        [Builder.Object] private readonly SpinButton sbPasswordDelay;
        /// <summary>
        /// Has no [Builder.Object] attribute because the constructor builds it as a PasswordEntry
        /// around the raw builder widget.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        [Builder.Object] private readonly Entry txtCommand1;
        [Builder.Object] private readonly Entry txtCommand2;
        [Builder.Object] private readonly Entry txtCommand3;
        [Builder.Object] private readonly Entry txtCommand4;
        [Builder.Object] private readonly Entry txtCommand5;
        [Builder.Object] private readonly TextView txtMoreCommands;
        [Builder.Object] private readonly CheckButton chkAutomaticEnterAfterCommand;
        [Builder.Object] private readonly Button butHelpTypingMacro;
        [Builder.Object] private readonly SpinButton sbAfterConnectMacroDelay;


        [Builder.Object] private readonly Grid gridProxy;
        [Builder.Object] private readonly Label lblProxyUserName;
        [Builder.Object] private readonly Label lblProxyPassword;
        [Builder.Object] private readonly Entry txtProxyHost;
        [Builder.Object] private readonly Entry txtProxyUsername;
        [Builder.Object] private readonly Entry txtProxyExcludedHosts;
        [Builder.Object] private readonly Entry txtProxyTelnetCommand;
        [Builder.Object] private readonly ComboBox cbProxyType;
        [Builder.Object] private readonly ComboBox cbPortalCredentialSession;
        [Builder.Object] private readonly ComboBox cbProxyDnsLookup;
        [Builder.Object] private readonly CheckButton chkProxyUseCredentialRepository;
        [Builder.Object] private readonly CheckButton chkConsiderProxyingLocalHostConnections;
        [Builder.Object] private readonly Button butCredentialSession;
        [Builder.Object] private readonly Button butProxyPort;
        [Builder.Object] private readonly Button butProxyPortGenerator;
        [Builder.Object] private readonly Button butRevealProxyPassword;
        private readonly PasswordEntry txtProxyPassword;

        [Builder.Object] private readonly Label lblColumns;
        [Builder.Object] private readonly Label lblRows;
        [Builder.Object] private readonly Entry txtOverrideTerminalType;
        [Builder.Object] private readonly Entry txtDoubleClickDelimiters;
        [Builder.Object] private readonly ComboBox cbEncoding;
        [Builder.Object] private readonly ComboBox cbAutoWrap;
        [Builder.Object] private readonly ComboBox cbLocalEcho;
        [Builder.Object] private readonly ComboBox cbInitialKeypadMode;
        [Builder.Object] private readonly ComboBox cbDisableApplicationKeypadMode;
        [Builder.Object] private readonly ComboBox cbCursorType;
        [Builder.Object] private readonly ComboBox cbCursorBlink;
        [Builder.Object] private readonly ComboBox cbResetScrollOnDisplay;
        [Builder.Object] private readonly ComboBox cbTerminalSize;
        [Builder.Object] private readonly CheckButton chkForceNonDestructiveBackspace;
        [Builder.Object] private readonly CheckButton chkImplicitCarriageReturnInLinefeed;
        [Builder.Object] private readonly CheckButton chkImplicitLinefeedInCarriageReturn;
        [Builder.Object] private readonly CheckButton chkReturnKeySendsNewLineInsteadOfCarriageReturn;
        [Builder.Object] private readonly SpinButton sbMaxScrollbackLines;
        [Builder.Object] private readonly SpinButton sbColumns;
        [Builder.Object] private readonly SpinButton sbRows;
        [Builder.Object] private readonly ComboBox cbCursorKeyMode;
        [Builder.Object] private readonly ComboBox cbBackspaceKeyMode;
        [Builder.Object] private readonly ComboBox cbHomeEndKeyMode;
        [Builder.Object] private readonly ComboBox cbFunctionKeysMode;

        [Builder.Object] private readonly Label lblLogFilename;
        [Builder.Object] private readonly Label lblLogPath;
        [Builder.Object] private readonly Label lblLogMode;
        [Builder.Object] private readonly Label lblLogOverwriteMode;
        [Builder.Object] private readonly Entry txtLogFileName;
        [Builder.Object] private readonly Entry txtLogPath;
        [Builder.Object] private readonly ComboBox cbLogPathType;
        [Builder.Object] private readonly ComboBox cbLogMode;
        [Builder.Object] private readonly ComboBox cbLogOverwriteMode;
        [Builder.Object] private readonly CheckButton chkEnableLogging;
        [Builder.Object] private readonly Button butBrowseLogPath;
        [Builder.Object] private readonly SpinButton sbVerbose;

        [Builder.Object] private readonly Label lblPingString;
        [Builder.Object] private readonly Entry txtPingCharacter;
        [Builder.Object] private readonly ComboBox cbInternetProtocol;
        [Builder.Object] private readonly ComboBox cbDisplayErrorMessages;
        [Builder.Object] private readonly ComboBox cbIgnoreSubstituteCharacter;
        [Builder.Object] private readonly CheckButton chkCloseOnDisconnectOrError;
        [Builder.Object] private readonly CheckButton chkEnableTCPKeepalives;
        [Builder.Object] private readonly SpinButton sbPingInterval;

        /// <summary>
        /// The connection being edited. LoadSettings reads its Terminal settings, Save writes them
        /// back, and both may change its type or Terminal object for Putty connections.
        /// </summary>
        private readonly Connection connection;
        /// <summary>
        /// Backing value for butPort, whose label shows only a number or the translated default
        /// text. LoadSettings sets it, OnSelectPort and OnPortGenerator change it, and Save writes
        /// it unchanged, so a stored 0 is kept as 0.
        /// </summary>
        private int port;
        /// <summary>
        /// Backing value for butProxyPort. It follows the same rules as port, except that Save
        /// writes 0 when the proxy type is None.
        /// </summary>
        private int portProxy;

        /// <summary>
        /// When no row is active this falls back to None. SetControlStates then hides the proxy
        /// grid and Save blanks the proxy host, port, command and excluded hosts.
        /// </summary>
        private TelnetTerminalProxyType CurrentProxyType
        {
            get
            {
                TreeIter iter;
                return cbProxyType.GetActiveIter(out iter) ? (TelnetTerminalProxyType)cbProxyType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TelnetTerminalProxyType.None;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or when the active row's value is not a
        /// Connection, because the cast uses "as" rather than a hard cast.
        /// </summary>
        private Connection CurrentPortalCredentialSession
        {
            get
            {
                TreeIter iter;
                return cbPortalCredentialSession.GetActiveIter(out iter) ? cbPortalCredentialSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;
            }
        }

        private TelnetTerminalDnsLookupType CurrentProxyDnsLookup
        {
            get
            {
                TreeIter iter;
                return cbProxyDnsLookup.GetActiveIter(out iter) ? (TelnetTerminalDnsLookupType)cbProxyDnsLookup.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TelnetTerminalDnsLookupType.Local;
            }
        }

        /// <summary>
        /// Like the other Current* getters, this reads column 1 of the active row and falls back to
        /// a fixed value (here UTF8) when no row is active.
        /// </summary>
        private TerminalEncoding CurrentEncoding
        {
            get
            {
                TreeIter iter;
                return cbEncoding.GetActiveIter(out iter) ? (TerminalEncoding)cbEncoding.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalEncoding.UTF8;
            }
        }

        private TerminalAutoWrap CurrentAutoWrap
        {
            get
            {
                TreeIter iter;
                return cbAutoWrap.GetActiveIter(out iter) ? (TerminalAutoWrap)cbAutoWrap.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalAutoWrap.Default;
            }
        }

        private TerminalLocalEcho CurrentLocalEcho
        {
            get
            {
                TreeIter iter;
                return cbLocalEcho.GetActiveIter(out iter) ? (TerminalLocalEcho)cbLocalEcho.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalLocalEcho.AskServer;
            }
        }

        private TerminalKeypadMode CurrentInitialKeypadMode
        {
            get
            {
                TreeIter iter;
                return cbInitialKeypadMode.GetActiveIter(out iter) ? (TerminalKeypadMode)cbInitialKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalKeypadMode.Normal;
            }
        }

        private DefaultBoolean CurrentDisableApplicationKeypadMode
        {
            get
            {
                TreeIter iter;
                return cbDisableApplicationKeypadMode.GetActiveIter(out iter) ? (DefaultBoolean)cbDisableApplicationKeypadMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.Default;
            }
        }

        private TerminalCursorType CurrentCursorType
        {
            get
            {
                TreeIter iter;
                return cbCursorType.GetActiveIter(out iter) ? (TerminalCursorType)cbCursorType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalCursorType.Default;
            }
        }

        private TerminalCursorBlink CurrentCursorBlink
        {
            get
            {
                TreeIter iter;
                return cbCursorBlink.GetActiveIter(out iter) ? (TerminalCursorBlink)cbCursorBlink.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalCursorBlink.Default;
            }
        }

        private DefaultBoolean CurrentResetScrollOnDisplay
        {
            get
            {
                TreeIter iter;
                return cbResetScrollOnDisplay.GetActiveIter(out iter) ? (DefaultBoolean)cbResetScrollOnDisplay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.Default;
            }
        }

        private TerminalSize CurrentTerminalSize
        {
            get
            {
                TreeIter iter;
                return cbTerminalSize.GetActiveIter(out iter) ? (TerminalSize)cbTerminalSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalSize.Default;
            }
        }

        private TerminalCursorKeyMode CurrentCursorKeyMode
        {
            get
            {
                TreeIter iter;
                return cbCursorKeyMode.GetActiveIter(out iter) ? (TerminalCursorKeyMode)cbCursorKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalCursorKeyMode.Normal;
            }
        }

        private TerminalBackspaceKeyMode CurrentBackspaceKeyMode
        {
            get
            {
                TreeIter iter;
                return cbBackspaceKeyMode.GetActiveIter(out iter) ? (TerminalBackspaceKeyMode)cbBackspaceKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalBackspaceKeyMode.Normal;
            }
        }

        private TerminalHomeEndKeyMode CurrentHomeEndKeyMode
        {
            get
            {
                TreeIter iter;
                return cbHomeEndKeyMode.GetActiveIter(out iter) ? (TerminalHomeEndKeyMode)cbHomeEndKeyMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalHomeEndKeyMode.Normal;
            }
        }

        private TerminalFunctionKeysMode CurrentFunctionKeysMode
        {
            get
            {
                TreeIter iter;
                return cbFunctionKeysMode.GetActiveIter(out iter) ? (TerminalFunctionKeysMode)cbFunctionKeysMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalFunctionKeysMode.Normal;
            }
        }

        private TerminalLogPathType CurrentLogPathType
        {
            get
            {
                TreeIter iter;
                return cbLogPathType.GetActiveIter(out iter) ? (TerminalLogPathType)cbLogPathType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalLogPathType.AutomaticName;
            }
        }

        private TerminalLogMode CurrentLogMode
        {
            get
            {
                TreeIter iter;
                return cbLogMode.GetActiveIter(out iter) ? (TerminalLogMode)cbLogMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalLogMode.Buffered;
            }
        }

        private TerminalLogOverwriteMode CurrentLogOverwriteMode
        {
            get
            {
                TreeIter iter;
                return cbLogOverwriteMode.GetActiveIter(out iter) ? (TerminalLogOverwriteMode)cbLogOverwriteMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : TerminalLogOverwriteMode.Overwrite;
            }
        }

        private InternetProtocol CurrentInternetProtocol
        {
            get
            {
                TreeIter iter;
                return cbInternetProtocol.GetActiveIter(out iter) ? (InternetProtocol)cbInternetProtocol.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : InternetProtocol.Default;
            }
        }

        private DefaultBoolean CurrentDisplayErrorMessages
        {
            get
            {
                TreeIter iter;
                return cbDisplayErrorMessages.GetActiveIter(out iter) ? (DefaultBoolean)cbDisplayErrorMessages.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.Default;
            }
        }

        private DefaultBoolean CurrentIgnoreSubstituteCharacter
        {
            get
            {
                TreeIter iter;
                return cbIgnoreSubstituteCharacter.GetActiveIter(out iter) ? (DefaultBoolean)cbIgnoreSubstituteCharacter.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : DefaultBoolean.Default;
            }
        }

        /// <summary>
        /// Gets or sets the proxy credential connection by its ID string. Reading it yields the
        /// selected Connection's ID only when the repository checkbox is on and a row is selected.
        /// Setting it selects the matching row in cbPortalCredentialSession.
        /// </summary>
        private string ProxyCredentialConnectionID
        {
            get
            {
                if (cbPortalCredentialSession == null)
                {
                    return null;
                }

                // With the checkbox off the ID is null even if a row is still selected, so Save
                // writes a null ID and keeps the typed proxy username and password.
                if (!chkProxyUseCredentialRepository.Active)
                {
                    return null;
                }

                Connection credentialConnection = CurrentPortalCredentialSession;
                return credentialConnection?.ID.ToString();
            }
            set
            {
                if (cbPortalCredentialSession == null)
                {
                    return;
                }

                // Clear the selection first. An empty value, a static credential ID or an ID that
                // is not found therefore all leave nothing selected.
                cbPortalCredentialSession.Active = -1;

                // Static credential IDs are not looked up among the listed sessions, so they end
                // up with no row selected.
                if (string.IsNullOrEmpty(value) || Connection.IsStaticCredentialID(value))
                {
                    return;
                }

                bool credentialFound = false;
                // Walks the combo model row by row. A return of true ends the walk and false moves
                // on to the next row.
                cbPortalCredentialSession.Model.Foreach((ITreeModel model, TreePath path, TreeIter iter) => {
                    if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection currentConnection))
                    {
                        return true;
                    }

                    // The comparison ignores case by upper-casing both sides, so a lower-case ID
                    // string still matches a GUID rendered in upper case.
                    if (currentConnection.ID.ToString().ToUpper() != value.ToUpper())
                    {
                        return false;
                    }

                    cbPortalCredentialSession.SetActiveIter(iter);
                    credentialFound = true;
                    return true;
                });

                // If no row matched, the selection stays at -1, the getter returns null, and the
                // next Save writes a null ID. The message warns the user about that loss.
                if (!credentialFound)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionThisSettingWillBeLost);
                }
            }
        }

        /// <summary>
        /// Creates a fresh builder and hands it to the private constructor, which loads the widgets
        /// from it.
        /// </summary>
        public NativeTelnetConnectionSettingsView(Connection connection) 
            : this(connection, BuilderHelper.CreateBuilder())
        {
            
        }

        /// <summary>
        /// The widget named "MainWidget" becomes the root passed to the base view.
        /// </summary>
        private NativeTelnetConnectionSettingsView(Connection connection, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the [Builder.Object] fields by name and hooks the signal handlers
            // named in the UI definition to this object's methods. It must run before
            // LoadSettings, which reads those fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"));
            // The password entry is paired with its reveal button and gets TouchConnection set to
            // the edited connection. A strength indicator entry is then attached to it.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butRevealPassword") as Button){TouchConnection = this.connection};
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealProxyPassword"));
            // Same pairing for the proxy password: the entry is tied to its own reveal button and
            // to the same connection.
            txtProxyPassword = new PasswordEntry(builder.GetRawOwnedObject("txtProxyPassword"), builder.GetObject("butRevealProxyPassword") as Button) { TouchConnection = this.connection };
           
            // Load first, then derive control states. SetControlStates reads the loaded checkboxes
            // and combos, such as logging on or off, log path type and proxy type.
            LoadSettings();
            SetControlStates();
        }
      
        /// <summary>
        /// Receives option changes made on other pages. Unknown names and null are ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName == null)
            {
                return;
            }

            switch (optionName)
            {
                case "CredentialConnectionID":
                    if (option is CredentialSourceMode selectedCredentialMode)
                    {
                        // Credential fields are editable only when the source mode is Specify.
                        // Save reads these Sensitive flags, so in any other mode it stores an
                        // empty username and password and a false always-ask flag.
                        bool isEnabled = selectedCredentialMode == CredentialSourceMode.Specify;
                        txtUserName.Sensitive = isEnabled;
                        txtPassword.Sensitive = isEnabled;
                        butPasswordGenerator.Sensitive = isEnabled;
                        butRevealPassword.Sensitive = isEnabled;
                        chkAlwaysAskPassword.Sensitive = isEnabled;
                    }

                    break;
                case "UseHostRepository":
                    if (option is bool useHostRepository)
                    {
                        // Updates the base property and locks the host entry. While the repository
                        // is used, Save no longer requires a host.
                        UseHostRepository = useHostRepository;
                        txtHost.Sensitive = !useHostRepository;
                    }

                    break;
            }
        }

        public override bool Save()
        {
            // The host is required only for a real connection that does not take its host from the
            // repository. Templates and default settings may leave it empty.
            if (String.IsNullOrEmpty(txtHost.Text) && IsTemplateOrDefaultSettingsMode == false && UseHostRepository == false)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // With logging on, the log path type decides which text is required. A custom path
            // needs txtLogPath and a custom file name needs txtLogFileName; other types need
            // neither.
            if (chkEnableLogging.Active && !IsTemplateOrDefaultSettingsMode)
            {
                switch (CurrentLogPathType)
                {
                    case TerminalLogPathType.CustomPath:
                        if (string.IsNullOrEmpty(txtLogPath.Text))
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                            return false;
                        }

                        break;
                    case TerminalLogPathType.CustomFilename:
                        if (string.IsNullOrEmpty(txtLogFileName.Text))
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheLogFileNameIsRequired);
                            return false;
                        }

                        break;
                }
            }

            // A Putty connection is saved as Telnet. This matches LoadSettings, which converts the
            // Putty settings into the Terminal object when the page opens.
            if (connection.ConnectionType == ConnectionType.Putty)
            {
                connection.ConnectionType = ConnectionType.Telnet;
            }

            connection.Terminal.Host = txtHost.Text;
            connection.Terminal.HostPort = port;
            // Disabled fields are stored as empty, so credentials from another source never leave
            // stale values in the connection.
            connection.Terminal.Username = txtUserName.Sensitive ? txtUserName.Text : String.Empty;
            connection.Terminal.Password = txtPassword.Sensitive ? txtPassword.Password : String.Empty;
            connection.Terminal.ExpectedUserPrompt = txtExpectedUserPrompt.Text;
            connection.Terminal.ExpectedPasswordPrompt = txtExpectedPasswordPrompt.Text;
            // Stored as true only when the box is both ticked and enabled.
            connection.Terminal.AlwaysAskForPassword = chkAlwaysAskPassword.Active && chkAlwaysAskPassword.Sensitive;
            connection.Terminal.InternetProtocol = CurrentInternetProtocol;
            connection.Terminal.VerboseLevel = sbVerbose.ValueAsInt;
            connection.Terminal.PasswordDelay = sbPasswordDelay.ValueAsInt;
            connection.Terminal.EnableLogging = chkEnableLogging.Active;
            // The path and file name are kept only for the matching path type with logging on. For
            // example, a CustomFilename choice saves LogPath as empty and LogFilename as the typed
            // name.
            connection.Terminal.LogPath = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.CustomPath ? txtLogPath.Text : String.Empty;
            connection.Terminal.LogPathType = CurrentLogPathType;
            connection.Terminal.LogFilename = chkEnableLogging.Active && CurrentLogPathType == TerminalLogPathType.CustomFilename ? txtLogFileName.Text : String.Empty;
            connection.Terminal.LogMode = CurrentLogMode;
            connection.Terminal.LogOverwriteMode = CurrentLogOverwriteMode;
            connection.Terminal.CloseOnDisconnect = chkCloseOnDisconnectOrError.Active;
            connection.Terminal.MaxScrollbackLines = sbMaxScrollbackLines.ValueAsInt;
            connection.Terminal.TerminalSize = CurrentTerminalSize;
            // Default size stores 0 for both columns and rows. LoadSettings then shows 80 by 24 in
            // the spin buttons the next time the page opens.
            connection.Terminal.Columns = CurrentTerminalSize == TerminalSize.Default ? 0 : sbColumns.ValueAsInt;
            connection.Terminal.Rows = CurrentTerminalSize == TerminalSize.Default ? 0 : sbRows.ValueAsInt;
            // Silent mode is always cleared here. LoadSettings showed a stored silent mode as
            // error display False, so that choice carries the setting on through ErrorDisplayMode.
            connection.Terminal.SilentMode = false;
            connection.Terminal.ErrorDisplayMode = CurrentDisplayErrorMessages;
            connection.Terminal.EnableTCPKeepalives = chkEnableTCPKeepalives.Active;
            connection.Terminal.TCPKeepaliveInterval = sbPingInterval.ValueAsInt;
            connection.Terminal.PingCharacter = txtPingCharacter.Text;

            // The proxy mode is always written as Specify. When the type is None, the host,
            // command and excluded hosts are blanked, the port becomes 0, DNS lookup becomes Local
            // and local-host proxying is off.
            bool useProxy = CurrentProxyType != TelnetTerminalProxyType.None;
            connection.Terminal.ProxyType = CurrentProxyType;
            connection.Terminal.ProxyMode = ProxyMode.Specify;
            connection.Terminal.ProxyHost = useProxy ? txtProxyHost.Text : String.Empty;
            connection.Terminal.ProxyHostPort = useProxy ? portProxy : 0;
            // The repository flag is saved from the checkbox as-is, even when no proxy type is
            // chosen.
            connection.Terminal.ProxyUseCredentialRepository = chkProxyUseCredentialRepository.Active;
            connection.Terminal.ProxyLocalHostConnections = useProxy && chkConsiderProxyingLocalHostConnections.Active;
            connection.Terminal.ProxyDnsLookupType = useProxy ? CurrentProxyDnsLookup : TelnetTerminalDnsLookupType.Local;
            connection.Terminal.ProxyTelnetCommand = useProxy ? txtProxyTelnetCommand.Text : String.Empty;
            connection.Terminal.ProxyExcludedHosts = useProxy ? txtProxyExcludedHosts.Text : String.Empty;
            connection.Terminal.DoubleClickDelimiters = txtDoubleClickDelimiters.Text;

            // When a credential session is selected, the typed proxy username and password are
            // cleared so only the session supplies them. Otherwise the typed values are kept.
            connection.Terminal.ProxyCredentialConnectionID = ProxyCredentialConnectionID;
            if (string.IsNullOrEmpty(ProxyCredentialConnectionID))
            {
                connection.Terminal.ProxyUsername = txtProxyUsername.Text;
                connection.Terminal.ProxyPassword = txtProxyPassword.Password;
            }
            else
            {
                connection.Terminal.ProxyUsername = string.Empty;
                connection.Terminal.ProxyPassword = string.Empty;
            }

            connection.Terminal.OverrideTerminalName = txtOverrideTerminalType.Text;
            connection.Terminal.Encoding = CurrentEncoding;
            connection.Terminal.AutoWrap = CurrentAutoWrap;
            connection.Terminal.LocalEcho = CurrentLocalEcho;
            connection.Terminal.KeypadMode = CurrentInitialKeypadMode;
            connection.Terminal.DisableKeypadMode = CurrentDisableApplicationKeypadMode;
            connection.Terminal.CursorType = CurrentCursorType;
            connection.Terminal.CursorBlink = CurrentCursorBlink;
            connection.Terminal.ResetScrollOnDisplay = CurrentResetScrollOnDisplay;
            connection.Terminal.ForceNonDestructiveBackspace = chkForceNonDestructiveBackspace.Active;
            connection.Terminal.ImplicitCRinLF = chkImplicitCarriageReturnInLinefeed.Active;
            connection.Terminal.ImplicitLFinCR = chkImplicitLinefeedInCarriageReturn.Active;
            connection.Terminal.SendTelnetNewLine = chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active;
            connection.Terminal.CursorKeyMode = CurrentCursorKeyMode;
            connection.Terminal.BackspaceKeyMode = CurrentBackspaceKeyMode;
            connection.Terminal.HomeEndKeyMode = CurrentHomeEndKeyMode;
            connection.Terminal.FunctionKeysMode = CurrentFunctionKeysMode;

            // The five single-line fields go to AfterConnectMacros and the multi-line box goes to
            // AfterConnectMacrosMore. Blank entries are dropped, so a value in field 3 with field
            // 2 empty moves up to field 2 after a reload.
            List<string> commands = GetAfterConnectCommands();
            connection.Terminal.AfterConnectMacros = commands.ToArray();
            commands = GetAfterConnectMoreCommands();
            connection.Terminal.AfterConnectMacrosMore = commands.ToArray();
            connection.Terminal.AfterConnectMacroDelay = sbAfterConnectMacroDelay.ValueAsInt;
            connection.Terminal.AfterConnectMacroEnterAfterCommand = chkAutomaticEnterAfterCommand.Active;
            connection.Terminal.IgnoreSubstituteCharacter = CurrentIgnoreSubstituteCharacter;

            return true;
        }

        /// <summary>
        /// Copies the connection's Terminal settings into every widget. Combo boxes are filled by
        /// EnumHelper.PopulateLocalized, with the predicate picking the row that matches the stored
        /// value.
        /// </summary>
        private void LoadSettings()
        {
            // For Putty connections the Terminal object is replaced with a conversion of the Putty
            // settings before anything is read, so the page always edits Terminal.
            if (connection.ConnectionType == ConnectionType.Putty)
            {
                connection.Terminal = connection.Putty.ToTerminalConnection();
            }

            txtHost.Text = connection.Terminal.Host;
            port = connection.Terminal.HostPort;
            // A port of 0 or 23 leaves butPort with its builder label. Any other port, for example
            // 2323, is shown as its number.
            if (port != 0 && port != DEFAULT_PORT)
            {
                butPort.Label = port.ToString();
            }

            txtUserName.Text = connection.Terminal.Username;
            txtPassword.Password = connection.Terminal.Password;
            lblPasswordAgoValue.Text = connection.PasswordAgoLabel;
            // The "password age" label is shown only when a password was loaded.
            lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(txtPassword.Password);

            chkAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;
            txtExpectedUserPrompt.Text = connection.Terminal.ExpectedUserPrompt;
            txtExpectedPasswordPrompt.Text = connection.Terminal.ExpectedPasswordPrompt;

            EnumHelper.PopulateLocalized(cbInternetProtocol, value => value == connection.Terminal.InternetProtocol);
            sbVerbose.Value = connection.Terminal.VerboseLevel;
            sbPasswordDelay.Value = connection.Terminal.PasswordDelay;
            chkEnableLogging.Active = connection.Terminal.EnableLogging;
            EnumHelper.PopulateLocalized(cbLogMode, value => value == connection.Terminal.LogMode);
            EnumHelper.PopulateLocalized(cbLogOverwriteMode, value => value == connection.Terminal.LogOverwriteMode);
            txtLogPath.Text = connection.Terminal.LogPath;
            txtLogFileName.Text = connection.Terminal.LogFilename;
            chkCloseOnDisconnectOrError.Active = connection.Terminal.CloseOnDisconnect;
            sbMaxScrollbackLines.Value = connection.Terminal.MaxScrollbackLines;
            EnumHelper.PopulateLocalized(cbTerminalSize, value => value == connection.Terminal.TerminalSize);
            // With Default size the spin buttons show 80 columns by 24 rows, so switching to
            // Manual starts from those numbers rather than the stored zeros.
            sbColumns.Value = connection.Terminal.TerminalSize == TerminalSize.Default ? 80 : connection.Terminal.Columns;
            sbRows.Value = connection.Terminal.TerminalSize == TerminalSize.Default ? 24 : connection.Terminal.Rows;

            EnumHelper.PopulateLocalized(cbLogPathType, value => value == connection.Terminal.LogPathType, new[] { TerminalLogPathType.AutomaticName });
            // A stored silent mode is shown as error display False, whatever ErrorDisplayMode
            // holds.
            if (connection.Terminal.SilentMode)
            {
                EnumHelper.PopulateLocalized(cbDisplayErrorMessages, value => value == DefaultBoolean.False);
            }
            else
            {
                EnumHelper.PopulateLocalized(cbDisplayErrorMessages, value => value == connection.Terminal.ErrorDisplayMode);
            }
            chkEnableTCPKeepalives.Active = connection.Terminal.EnableTCPKeepalives;
            sbPingInterval.Value = connection.Terminal.TCPKeepaliveInterval;
            txtPingCharacter.Text = connection.Terminal.PingCharacter;

            // The credential combo must be filled before the ProxyCredentialConnectionID setter
            // below searches its rows. This call also attaches the Changed handler.
            LoadCredentialSessions();
            
            EnumHelper.PopulateLocalized(cbProxyType, value => value == connection.Terminal.ProxyType);
            txtProxyHost.Text = connection.Terminal.ProxyHost;
            portProxy = connection.Terminal.ProxyHostPort;
            // Same rule as the host port: 0 or 80 keeps the default label on butProxyPort.
            if (portProxy != 0 && portProxy != DEFAULT_PROXY_PORT)
            {
                butProxyPort.Label = portProxy.ToString();
            }

            txtProxyUsername.Text = connection.Terminal.ProxyUsername;
            txtProxyPassword.Password = connection.Terminal.ProxyPassword;
            chkConsiderProxyingLocalHostConnections.Active = connection.Terminal.ProxyLocalHostConnections;
            EnumHelper.PopulateLocalized(cbProxyDnsLookup, value => value == connection.Terminal.ProxyDnsLookupType);
            txtProxyTelnetCommand.Text = connection.Terminal.ProxyTelnetCommand;
            txtProxyExcludedHosts.Text = connection.Terminal.ProxyExcludedHosts;

            chkProxyUseCredentialRepository.Active = connection.Terminal.ProxyUseCredentialRepository;
            // Selects the stored credential session. The setter shows a validation message when it
            // cannot find it.
            ProxyCredentialConnectionID = connection.Terminal.ProxyCredentialConnectionID;
            txtOverrideTerminalType.Text = connection.Terminal.OverrideTerminalName;
            EnumHelper.PopulateLocalized(cbEncoding, value => value == connection.Terminal.Encoding);
            EnumHelper.PopulateLocalized(cbAutoWrap, value => value == connection.Terminal.AutoWrap);
            EnumHelper.PopulateLocalized(cbLocalEcho, value => value == connection.Terminal.LocalEcho);
            EnumHelper.PopulateLocalized(cbInitialKeypadMode, value => value == connection.Terminal.KeypadMode);
            EnumHelper.PopulateLocalized(cbDisableApplicationKeypadMode, value => value == connection.Terminal.DisableKeypadMode);
            EnumHelper.PopulateLocalized(cbCursorType, value => value == connection.Terminal.CursorType);
            EnumHelper.PopulateLocalized(cbCursorBlink, value => value == connection.Terminal.CursorBlink);
            EnumHelper.PopulateLocalized(cbResetScrollOnDisplay, value => value == connection.Terminal.ResetScrollOnDisplay);
            chkForceNonDestructiveBackspace.Active = connection.Terminal.ForceNonDestructiveBackspace;
            chkImplicitCarriageReturnInLinefeed.Active = connection.Terminal.ImplicitCRinLF;
            chkImplicitLinefeedInCarriageReturn.Active = connection.Terminal.ImplicitLFinCR;
            chkReturnKeySendsNewLineInsteadOfCarriageReturn.Active = connection.Terminal.SendTelnetNewLine;
            txtDoubleClickDelimiters.Text = connection.Terminal.DoubleClickDelimiters;
            EnumHelper.PopulateLocalized(cbCursorKeyMode, value => value == connection.Terminal.CursorKeyMode);
            EnumHelper.PopulateLocalized(cbBackspaceKeyMode, value => value == connection.Terminal.BackspaceKeyMode);
            EnumHelper.PopulateLocalized(cbHomeEndKeyMode, value => value == connection.Terminal.HomeEndKeyMode);
            EnumHelper.PopulateLocalized(cbFunctionKeysMode, value => value == connection.Terminal.FunctionKeysMode);
            sbAfterConnectMacroDelay.Value = connection.Terminal.AfterConnectMacroDelay;
            chkAutomaticEnterAfterCommand.Active = connection.Terminal.AfterConnectMacroEnterAfterCommand;

            // The first five stored macros fill the five fields. Any beyond index 4 are joined
            // with CRLF into the multi-line box, so 7 macros give fields 1 to 5 plus two lines in
            // the box.
            if (!ArrayUtils.IsNullOrEmpty(connection.Terminal.AfterConnectMacros))
            {
                string moreCommands = string.Empty;
                for (int i = 0; i < connection.Terminal.AfterConnectMacros.Length; i++)
                {
                    string currentCommand = connection.Terminal.AfterConnectMacros[i];
                    switch (i)
                    {
                        case 0:
                            txtCommand1.Text = currentCommand;
                            break;
                        case 1:
                            txtCommand2.Text = currentCommand;
                            break;
                        case 2:
                            txtCommand3.Text = currentCommand;
                            break;
                        case 3:
                            txtCommand4.Text = currentCommand;
                            break;
                        case 4:
                            txtCommand5.Text = currentCommand;
                            break;
                        default:
                            moreCommands += currentCommand + "\r\n";
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(moreCommands))
                {
                    txtMoreCommands.Buffer.Text = moreCommands;
                }
            }

            // AfterConnectMacrosMore is appended after any overflow macros. On the next Save both
            // groups come back as AfterConnectMacrosMore, for example [m6, m7, x] for 7 macros
            // plus one extra.
            if (!ArrayUtils.IsNullOrEmpty(connection.Terminal.AfterConnectMacrosMore))
            {
                string moreCommands = connection.Terminal.AfterConnectMacrosMore.Aggregate(string.Empty, (current1, macro) => current1 + macro + "\r\n");
                txtMoreCommands.Buffer.Text += moreCommands;
            }

            EnumHelper.PopulateLocalized(cbIgnoreSubstituteCharacter, value => value == connection.Terminal.IgnoreSubstituteCharacter);
        }

        /// <summary>
        /// Derives the sensitivity and visibility of the dependent controls from the current widget
        /// values. It runs after loading, after the log path browse, and whenever the credential
        /// combo changes.
        /// </summary>
        private void SetControlStates()
        {
            txtHost.Sensitive = !UseHostRepository;
            lblHost.Sensitive = txtHost.Sensitive;

            txtUserName.Sensitive = !UseCredentialRepository;
            lblUserName.Sensitive = txtUserName.Sensitive;
            // The password is editable only when credentials are not from the repository,
            // always-ask is off and the data source does not disable shared passwords. The label,
            // reveal button and generator follow it.
            txtPassword.Sensitive = !UseCredentialRepository && !chkAlwaysAskPassword.Active && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            lblPassword.Sensitive = txtPassword.Sensitive;
            butRevealPassword.Sensitive = txtPassword.Sensitive;
            butPasswordGenerator.Sensitive = txtPassword.Sensitive;
            chkAlwaysAskPassword.Sensitive = !UseCredentialRepository;

            butBrowseLogPath.Sensitive = chkEnableLogging.Active;
            cbLogMode.Sensitive = chkEnableLogging.Active;
            lblLogMode.Sensitive = cbLogMode.Sensitive;
            // Overwrite mode applies only to unbuffered logging with logging enabled.
            cbLogOverwriteMode.Sensitive = chkEnableLogging.Active && CurrentLogMode == TerminalLogMode.Unbuffered;
            lblLogOverwriteMode.Sensitive = cbLogOverwriteMode.Sensitive;
            cbLogPathType.Sensitive = chkEnableLogging.Active;
            // The log path controls are shown only for CustomPath and the file name controls only
            // for CustomFilename. Their sensitivity follows the logging checkbox separately.
            butBrowseLogPath.Visible = CurrentLogPathType == TerminalLogPathType.CustomPath;
            txtLogPath.Visible = CurrentLogPathType == TerminalLogPathType.CustomPath;
            txtLogPath.Sensitive = chkEnableLogging.Active;
            lblLogPath.Visible = CurrentLogPathType == TerminalLogPathType.CustomPath;
            lblLogPath.Sensitive = txtLogPath.Sensitive;
            txtLogFileName.Visible = CurrentLogPathType == TerminalLogPathType.CustomFilename;
            txtLogFileName.Sensitive = chkEnableLogging.Active;
            lblLogFilename.Visible = CurrentLogPathType == TerminalLogPathType.CustomFilename;
            lblLogFilename.Sensitive = txtLogFileName.Sensitive;

            // The proxy grid shows only for a proxy type other than None. Typed proxy credentials
            // are editable only when the repository box is off.
            gridProxy.Visible = CurrentProxyType != TelnetTerminalProxyType.None;
            txtProxyUsername.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
            lblProxyUserName.Sensitive = txtProxyUsername.Sensitive;
            butRevealProxyPassword.Sensitive = txtProxyUsername.Sensitive;
            txtProxyPassword.Sensitive = !chkProxyUseCredentialRepository.Active && CurrentProxyType != TelnetTerminalProxyType.None;
            lblProxyPassword.Sensitive = txtProxyPassword.Sensitive;

            cbPortalCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;
            butCredentialSession.Sensitive = chkProxyUseCredentialRepository.Active;

            // The ping character matters only with a positive keepalive interval, so an interval
            // of 0 disables it.
            txtPingCharacter.Sensitive = sbPingInterval.Value > 0;
            lblPingString.Sensitive = txtPingCharacter.Sensitive;

            // Rows and columns are shown only for Manual size. Save still stores them for any size
            // other than Default.
            bool showRowsAndColumns = CurrentTerminalSize == TerminalSize.Manual;
            lblColumns.Visible = showRowsAndColumns;
            sbColumns.Visible = showRowsAndColumns;
            lblRows.Visible = showRowsAndColumns;
            sbRows.Visible = showRowsAndColumns;
        }

        /// <summary>
        /// Collects the five single-line macros in field order. Each value is trimmed and blank
        /// fields are skipped.
        /// </summary>
        private List<string> GetAfterConnectCommands()
        {
            var commands = new List<string>();

            if (!string.IsNullOrEmpty(txtCommand1.Text.Trim()))
            {
                commands.Add(txtCommand1.Text.Trim());
            }

            if (!string.IsNullOrEmpty(txtCommand2.Text.Trim()))
            {
                commands.Add(txtCommand2.Text.Trim());
            }

            if (!string.IsNullOrEmpty(txtCommand3.Text.Trim()))
            {
                commands.Add(txtCommand3.Text.Trim());
            }

            if (!string.IsNullOrEmpty(txtCommand4.Text.Trim()))
            {
                commands.Add(txtCommand4.Text.Trim());
            }

            if (!string.IsNullOrEmpty(txtCommand5.Text.Trim()))
            {
                commands.Add(txtCommand5.Text.Trim());
            }

            return commands;
        }

        /// <summary>
        /// Splits the multi-line box into one command per buffer line. Empty lines are skipped and
        /// lines are not trimmed, unlike the single-line fields.
        /// </summary>
        private List<string> GetAfterConnectMoreCommands()
        {
            var commands = new List<string>();

            // A box holding only whitespace yields no commands.
            if (!string.IsNullOrEmpty(txtMoreCommands.Buffer.Text.Trim()))
            {
                for (int i = 0; i < txtMoreCommands.Buffer.LineCount; i++)
                {
                    TextIter startLine = txtMoreCommands.Buffer.GetIterAtLine(i);
                    // For the last line, i + 1 is past the end and GTK returns the end of the
                    // buffer, so the final line is still read.
                    TextIter endLine = txtMoreCommands.Buffer.GetIterAtLine(i + 1);

                    // Each slice runs to the start of the next line, so its newline is removed
                    // before the empty check.
                    string currentLine = txtMoreCommands.Buffer.GetText(startLine, endLine, false).Replace("\n", string.Empty);
                    if (!string.IsNullOrEmpty(currentLine))
                    {
                        commands.Add(currentLine);
                    }
                }
            }

            return commands;
        }

        /// <summary>
        /// Refills the credential combo with the Changed handler detached, so the refill does not
        /// re-run SetControlStates. The finally block reattaches it even if loading throws.
        /// </summary>
        private void LoadCredentialSessions(Connection[] connections = null, bool addPromptOnConnection = true)
        {
            try
            {
                // Removing a handler that is not attached does nothing in C#, so the first call
                // from LoadSettings is harmless.
                cbPortalCredentialSession.Changed -= SetControlStates;
                UIHelper.LoadCredentialSessions(cbPortalCredentialSession, connections, addPromptOnConnection);
            }
            finally {
                cbPortalCredentialSession.Changed += SetControlStates;
            }
        }

        /// <summary>
        /// Event-handler form of SetControlStates, attached to the credential combo's Changed
        /// signal.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Opens a file chooser for the custom log path. It starts in the user's profile folder and
        /// is limited to the log file extensions.
        /// </summary>
        private void OnBrowseLogPath(object sender, EventArgs args)
        {
            var logFilter = FilterConsts.LOG_FILTER.ToArray();

            var dialog = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
            {
                Filter = new FileFilter()
            };
            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            Array.ForEach(logFilter, ext =>
            {
                // Each extension becomes a "*.ext" glob on the one shared filter.
                dialog.Filter.AddPattern("*." + ext);
            });

            // The path is taken only when the user accepts and a non-blank file name comes back.
            // Cancel leaves txtLogPath unchanged.
            if (dialog.Run() == (int)ResponseType.Accept && !String.IsNullOrWhiteSpace(dialog.Filename))
            {
                txtLogPath.Text = dialog.Filename;
            }

            // Destroyed on every path, since Run only returns the response.
            dialog.Destroy();

            SetControlStates();
        }

        /// <summary>
        /// Lets the user pick a credential entry. A result that is not null goes through the
        /// ProxyCredentialConnectionID setter, which selects it in the combo or warns that it is
        /// missing.
        /// </summary>
        private void OnCredentialSession(object sender, EventArgs args)
        {
            var connection = ActionManager.BrowseCredentials(null);
            if (connection != null)
            {
                ProxyCredentialConnectionID = connection.ID.ToString();
            }
        }

        private void OnHelpTypingMacro(object sender, EventArgs args)
        {
            ActionManager.BrowseHelpTypingMacro();
        }

        /// <summary>
        /// One handler serves both generator buttons, and sender decides which port changes.
        /// GeneratePort receives the current port, and a result of -1 keeps the old value.
        /// </summary>
        private void OnPortGenerator(object sender, EventArgs args)
        {
            if (sender == butPortGenerator)
            {
                int result = UIService.GeneratePort(new[] { port });
                port = result == -1 ? port : result;
                // A port equal to the default shows the translated default text looked up by the
                // button's name. Any other port shows its number.
                butPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
            }

            if (sender == butProxyPortGenerator)
            {
                int result = UIService.GeneratePort(new[] { portProxy });
                portProxy = result == -1 ? portProxy : result;
                butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture) : portProxy.ToString();
            }
        }

        /// <summary>
        /// One handler serves both port buttons. Apply takes the window's Port, Accept resets to
        /// the default, and any other response leaves the port unchanged.
        /// </summary>
        private void OnSelectPort(object sender, EventArgs args)
        {
            if (sender == butPort)
            {
                // Looked up before the window opens so both branches can reuse it as the default
                // label.
                string defaultPortTranslation = LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture);
                var portWindow = new Client.Windows.Select.PortSelectionWindow(DEFAULT_PORT, port);
                int response = portWindow.Run();
                if (response == (int)ResponseType.Apply)
                {
                    port = portWindow.Port;
                    butPort.Label = port == DEFAULT_PORT ? defaultPortTranslation : port.ToString();
                }
                else if (response == (int)ResponseType.Accept)
                {
                    port = portWindow.DefaultPort;
                    butPort.Label = defaultPortTranslation;
                }

                // The window is destroyed whatever the response.
                portWindow.Destroy();
            }

            if (sender == butProxyPort)
            {
                string defaultPortTranslation = LocalizationManager.Source.GetTranslationWithNull(butProxyPort.Name, LocalizationManager.UICulture);
                var portWindow = new Client.Windows.Select.PortSelectionWindow(DEFAULT_PROXY_PORT, portProxy);
                int response = portWindow.Run();
                if (response == (int)ResponseType.Apply)
                {
                    portProxy = portWindow.Port;
                    butProxyPort.Label = portProxy == DEFAULT_PROXY_PORT ? defaultPortTranslation : portProxy.ToString();
                }
                else if (response == (int)ResponseType.Accept)
                {
                    portProxy = portWindow.DefaultPort;
                    butProxyPort.Label = defaultPortTranslation;
                }

                portWindow.Destroy();
            }
        }

        /// <summary>
        /// The generator is shown for any sender, but its result is applied only for
        /// butPasswordGenerator. An empty result keeps the current password.
        /// </summary>
        private void OnShowPasswordGenerator(object sender, EventArgs args)
        {
            string generatedPassword = UIManager.ShowPasswordGenerator();

            if (sender == butPasswordGenerator)
            {
                txtPassword.Password = string.IsNullOrEmpty(generatedPassword) ? txtPassword.Password : generatedPassword;
            }
        }

        /// <summary>
        /// Tells other pages about host edits under the name "Host", passing the current entry
        /// text.
        /// </summary>
        private void OnHostChanged(object sender, EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
        }
    }
}
