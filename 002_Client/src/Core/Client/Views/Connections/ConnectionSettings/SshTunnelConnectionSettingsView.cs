/*
 * Edits an SSH tunnel connection in a GTK form loaded from a builder, moving values between the
 * widgets and the Connection given to the constructor. The constructor binds the builder widgets,
 * adds the port selectors and password entries it builds itself, then calls LoadSettings. Save
 * runs CanSave first, which stops at the first invalid field and shows a message. It then writes
 * each group onto connection.Terminal and connection.VPN: tunnel, credentials, private key, proxy,
 * SSH gateways, logging and advanced options. The event handlers open dialogs for keys, proxies,
 * gateways and algorithms, and refresh which controls are enabled or shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Gtk;
using Gdk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Models;
using Daldevel.RemoteDesktopManager;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Main;
using Daldevel.Utils;
using Client.Views.Controls;
using Client.Windows;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
	[EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.NativeSshTunnelConnectionTypeDescriptor))]
	public partial class SshTunnelConnectionSettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Column indices for the combo box ListStores: the display text sits in column 0, and the
		/// typed value that Save casts back sits in column 1.
		/// </summary>
		private const int COMBOBOX_NAME = 0;
		private const int COMBOBOX_VALUE = 1;

		/// <summary>
		/// Column indices of storeSSHGateway. SshGatewaysList and the edit handler read only the
		/// SSHGateway object in column 2; host and port are there for display.
		/// </summary>
		private const int SSH_GATEWAY_HOST = 0;
		private const int SSH_GATEWAY_PORT = 1;
		private const int SSH_GATEWAY_VALUE = 2;

		[Builder.Object] private readonly Entry txtHost;
		
		[Builder.Object] private readonly Box boxPort;
		/// <summary>
		/// Not bound by the builder: the constructor creates this port selector and packs it into
		/// boxPort. The other PortSelectorButton fields work the same way.
		/// </summary>
		readonly PortSelectorButton butPort;
		
		[Builder.Object] private readonly Entry txtUsername;
		/// <summary>
		/// Created in the constructor around builder widgets fetched by name, each paired with its
		/// own visibility toggle button. Save reads the Password property of these wrappers, not a
		/// Text property.
		/// </summary>
		readonly PasswordEntry txtPassword;
		[Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
		[Builder.Object] private readonly Entry txtPasswordPromptString;
		[Builder.Object] private readonly CheckButton chkUseSmartcard;
		[Builder.Object] private readonly ComboBox cbCertificateMethod;
		[Builder.Object] private readonly ListStore storeCertificateMethod;
		readonly PasswordEntry txtPIN;
		
		[Builder.Object] private readonly ComboBox cbMode;
		[Builder.Object] private readonly CheckButton chkUseDynamicPort;
		[Builder.Object] private readonly ListStore storeMode;
		[Builder.Object] private readonly ComboBox cbSourceAddress;
		[Builder.Object] private readonly ListStore storeSourceAddress;
		[Builder.Object] private readonly Label lblForceLocalhost;
		[Builder.Object] private readonly ComboBox cbForceLocalhost;
		[Builder.Object] private readonly ListStore storeForceLocalhost;
		[Builder.Object] private readonly Box boxSourcePort;
		readonly PortSelectorButton butSourcePort;
		[Builder.Object] private readonly Entry txtDestinationHost;
		[Builder.Object] private readonly Box boxDestinationPort;
		readonly PortSelectorButton butDestinationPort;
		[Builder.Object] private readonly SizeGroup sgPassword;
		[Builder.Object] private readonly SizeGroup sgSmartcard;
		[Builder.Object] private readonly SizeGroup sgOutgoingTunnelDestination;

		[Builder.Object] private readonly ComboBox cbPrivateKeyType;
		[Builder.Object] private readonly ListStore storePrivateKeyType;
		[Builder.Object] private readonly Button butEditPersonalPrivateKey;
		[Builder.Object] private readonly ComboBox cbPrivateKeyConnectionID;
		[Builder.Object] private readonly ListStore storePrivateKeyConnectionID;
		[Builder.Object] private readonly Button butBrowsePrivateKeyRepository;
		[Builder.Object] private readonly Label lblPrivateKeyName;
		[Builder.Object] private readonly Entry txtPrivateKeyName;
		readonly PasswordEntry txtPrivateKeyPassPhrase;
		[Builder.Object] private readonly CheckButton chkAlwaysPromptForPassphrase;
		[Builder.Object] private readonly Entry txtPrivateKeyFilename;
		[Builder.Object] private readonly Button butPrivateKey;
		[Builder.Object] private readonly Box boxPrivateKeyData;
		[Builder.Object] private readonly TextView txtPrivateKeyData;
		[Builder.Object] private readonly SizeGroup sgVault;
		[Builder.Object] private readonly SizeGroup sgPrivateKeyPassphrase;

		[Builder.Object] private readonly ComboBox cbProxyMode;
		[Builder.Object] private readonly ListStore storeProxyMode;
		[Builder.Object] private readonly ComboBox cbLinkedProxy;
		[Builder.Object] private readonly ListStore storeLinkedProxy;
		[Builder.Object] private readonly Box boxProxyCustom;
		[Builder.Object] private readonly ComboBox cbProxyType;
		[Builder.Object] private readonly ListStore storeProxyType;
		[Builder.Object] private readonly Entry txtProxyHost;
		[Builder.Object] private readonly Box boxProxyPort;
		readonly PortSelectorButton butProxyPort;
		[Builder.Object] private readonly Entry txtProxyUsername;
		readonly PasswordEntry txtProxyPassword;
		[Builder.Object] private readonly CheckButton chkAlwaysAskPassword2;
		[Builder.Object] private readonly Entry txtProxyExcludedHosts;
		[Builder.Object] private readonly CheckButton chkConsiderProxyingLocalHostConnections;
		[Builder.Object] private readonly ComboBox cbProxyDnsLookup;
		[Builder.Object] private readonly ListStore storeProxyDnsLookup;
		[Builder.Object] private readonly Entry txtProxyTelnetCommand;
		[Builder.Object] private readonly SizeGroup sgLinkedProxy;
		[Builder.Object] private readonly SizeGroup sgCustomProxyPassword;

		[Builder.Object] private readonly CheckButton chkUseSSHGateway;
		[Builder.Object] private readonly Frame frmSSHGatewayList;
		[Builder.Object] private readonly Button butEditSSHGateway;
		[Builder.Object] private readonly Button butDeleteSSHGateway;
		[Builder.Object] private readonly Button butMoveUpSSHGateway;
		[Builder.Object] private readonly Button butMoveDownSSHGateway;
		[Builder.Object] private readonly TreeView tvSSHGateway;
		[Builder.Object] private readonly ListStore storeSSHGateway;

		[Builder.Object] private readonly CheckButton chkEnableLogging;
		[Builder.Object] private readonly ComboBox cbLogPathType;
		[Builder.Object] private readonly ListStore storeLogPathType;
		[Builder.Object] private readonly Entry txtLogPath;
		[Builder.Object] private readonly Entry txtLogFilename;
		[Builder.Object] private readonly SpinButton sbVerbose;
		[Builder.Object] private readonly SizeGroup sgLogPath;
		[Builder.Object] private readonly SizeGroup sgLogFilename;

		[Builder.Object] private readonly ComboBox cbInternetProtocol;
		[Builder.Object] private readonly ListStore storeInternetProtocol;
		[Builder.Object] private readonly ComboBox cbInteractiveAuthenticationInTerminal;
		[Builder.Object] private readonly ListStore storeInteractiveAuthenticationInTerminal;
		[Builder.Object] private readonly ComboBox cbDisconnectAction;
		[Builder.Object] private readonly ListStore storeDisconnectAction;
		[Builder.Object] private readonly SpinButton sbReconnectDelay;
		[Builder.Object] private readonly ComboBox cbDisplayErrorMessages;
		[Builder.Object] private readonly ListStore storeDisplayErrorMessages;

		[Builder.Object] private readonly ComboBox cbAlwaysAcceptFingerPrint;
		[Builder.Object] private readonly ListStore storeAlwaysAcceptFingerPrint;
		[Builder.Object] private readonly ComboBox cbAlgorithmSupportMode;
		[Builder.Object] private readonly ListStore storeAlgorithmSupportMode;
		[Builder.Object] private readonly Button butAlgorithmSupportSettings;
		[Builder.Object] private readonly ComboBox cbMinimumDiffieHellmanKeySizeMode;
		[Builder.Object] private readonly ListStore storeMinimumDiffieHellmanKeySizeMode;
		[Builder.Object] private readonly Box boxMinimumDiffieHellmanKeySize;
		[Builder.Object] private readonly SpinButton sbMinimumDiffieHellmanKeySize;
		[Builder.Object] private readonly ComboBox cbIgnoreSubstituteCharacter;
		[Builder.Object] private readonly ListStore storeIgnoreSubstituteCharacter;
		[Builder.Object] private readonly CheckButton chkShowLogs;
		[Builder.Object] private readonly CheckButton chkHideWhenConnectionSuccessful;
		[Builder.Object] private readonly CheckButton chkEnableTCPKeepalives;
		[Builder.Object] private readonly CheckButton chkEnableGssApiAuthentication;
		[Builder.Object] private readonly CheckButton chkEnableGssApiCredentialDelegation;
		[Builder.Object] private readonly Box boxKeepaliveInterval;
		[Builder.Object] private readonly SpinButton sbKeepaliveInterval;
		[Builder.Object] private readonly CheckButton chkUseSshAuthenticationAgent;
		[Builder.Object] private readonly CheckButton chkAllowSshAuthenticationAgentForwarding;
		[Builder.Object] private readonly CheckButton chkNoShell;
		[Builder.Object] private readonly CheckButton chkSkipEnvironmentVariableSetup;
		[Builder.Object] private readonly Box boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent;

		/// <summary>
		/// The connection being edited. Save writes straight into it, and the key generator,
		/// gateway editor and algorithm settings dialogs also receive this same instance.
		/// </summary>
		readonly Connection connection = null;

		/// <summary>
		/// Builds a fresh builder and hands off to the private constructor, which does all of the
		/// setup.
		/// </summary>
		public SshTunnelConnectionSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) { }

		bool isVpn = false;
		/// <summary>
		/// Controls the VPN-only options. Setting it shows or hides the dynamic port check box and
		/// the force-localhost label and combo together. Save also stores UseDynamicPort as true
		/// only while this is true.
		/// </summary>
		public bool IsVpn
		{
			get { return isVpn; }
			set
			{
				isVpn = value;
				chkUseDynamicPort.Visible = value;
				lblForceLocalhost.Visible = cbForceLocalhost.Visible = value;
			}
		}

		/// <summary>
		/// Translates the private key combos into the connection ID string that Save stores, and
		/// selects the matching entry when set.
		/// </summary>
		string PrivateKeyConnectionID
		{
			get
			{
				// Gives null when no key type is selected, so callers cannot tell that case apart
				// from an unsupported type.
				if (!cbPrivateKeyType.GetActiveIter(out TreeIter itPrivateKeyType))
					return null;

				switch ((Daldevel.RemoteDesktopManager.PrivateKeyType)storePrivateKeyType.GetValue(itPrivateKeyType, COMBOBOX_VALUE))
				{
					case Daldevel.RemoteDesktopManager.PrivateKeyType.None:
					case Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile:
					case Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData:
						// These key types use no linked connection, so they map to an empty ID
						// rather than null.
						return string.Empty;
						
					case Daldevel.RemoteDesktopManager.PrivateKeyType.RepositoryConnection:
					case Daldevel.RemoteDesktopManager.PrivateKeyType.DatabaseConnection:

						// Needs both a selected row and a Connection object in its value column.
						// Otherwise the result is null, not an empty string.
						if (!cbPrivateKeyConnectionID.GetActiveIter(out TreeIter itPrivateKeyConnectionID) || !(storePrivateKeyConnectionID.GetValue(itPrivateKeyConnectionID, COMBOBOX_VALUE) is Connection connection))
							return null;

						return connection.ID.ToString();
						
					default:
						break;
				}

				// Reached by any key type not listed above, such as SSHAgent or LocalSearch.
				return null;
			}
			set
			{
				// A null or empty ID is ignored, which keeps the current selection rather than
				// clearing it.
				if (string.IsNullOrEmpty(value))
					return;

				// Clears the selection first, so a failed lookup leaves no row selected at all.
				cbPrivateKeyConnectionID.Active = -1;

				bool found = false;

				storePrivateKeyConnectionID.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
				{
					if (!(model.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
						return false;

					// Both IDs are upper-cased, so the match ignores case. For example, a stored
					// "ab12-…" still selects the row whose ID prints as "AB12-…".
					if (conn.ID.ToString().ToUpper() != value.ToUpper())
						return false;

					cbPrivateKeyConnectionID.SetActiveIter(iter);

					found = true;

					// Returning true stops the GTK Foreach at the first match.
					return true;
				});

				// Warns the user when no row holds the ID; the selection stays empty after the
				// reset above.
				if (!found)
					UIManager.ShowValidationMessage(MsgResources.UnableToFindThePrivateKeyThisSettingWillBeLost);
			}
		}

		/// <summary>
		/// These copies of the key data and its source file are what Save stores for OpenSSHData
		/// keys. The file, paste, generate and clear handlers update them together with
		/// txtPrivateKeyData.
		/// </summary>
		private string privateKeyData = string.Empty;
		private string privateKeyFileName = string.Empty;

		/// <summary>
		/// Builds a fresh list of the gateways in their current row order, which the move up and
		/// move down buttons change. Rows without an SSHGateway object are skipped.
		/// </summary>
		List<SSHGateway> SshGatewaysList
		{
			get
			{
				var list = new List<SSHGateway>();

				storeSSHGateway.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
				{
					if (!(model.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway gateway))
						return false;

					list.Add(gateway);

					// Returning false keeps the GTK Foreach going, so every row is visited.
					return false;
				});

				return list;
			}
		}
		
		/// <summary>
		/// The base view takes the builder's "MainWidget" as its root.
		/// </summary>
		SshTunnelConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			// Autoconnect fills the Builder.Object fields and wires the handlers, so it must run
			// before any field is used below.
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			this.connection = connection;

			// Each port selector gets its default port here; Save later reads its Port value.
			butPort = new PortSelectorButton(22);
			boxPort.Add(butPort);
			
			butSourcePort = new PortSelectorButton(3390);
			boxSourcePort.Add(butSourcePort);

			butDestinationPort = new PortSelectorButton(3389);
			boxDestinationPort.Add(butDestinationPort);

			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
			// Created only for its effect of linking a strength indicator to txtPassword. No
			// reference is kept here.
			new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
			txtPIN = new PasswordEntry(builder.GetRawOwnedObject("txtPIN"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPINVisibility")));
			txtPrivateKeyPassPhrase = new PasswordEntry(builder.GetRawOwnedObject("txtPrivateKeyPassPhrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPrivateKeyPassPhraseVisibility")));
			txtProxyPassword = new PasswordEntry(builder.GetRawOwnedObject("txtProxyPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butProxyPasswordVisibility")));

			// The proxy port starts at 0, the same value Save writes when no custom proxy is used.
			butProxyPort = new PortSelectorButton(0);
			boxProxyPort.Add(butProxyPort);
			
			boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Add(new InfoTextView() { Text = UIResources.lblTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent });
			// Runs last, after every widget created in code exists.
			LoadSettings();
		}

		/// <summary>
		/// Returns false without saving when validation fails. It also returns false when a
		/// required combo box has no selection; values assigned before that point stay written on
		/// the connection.
		/// </summary>
		public override bool Save()
		{
			if (!CanSave())
				return false;

			// An SFTP entry edited here is converted into an SSH tunnel entry.
			if (connection.ConnectionType == ConnectionType.NativeSFTP)
				connection.ConnectionType = ConnectionType.NativeSshTunnel;

			string destinationHost = this.txtDestinationHost.Text;
			int destinationPort = this.butDestinationPort.Port;

			if (!cbMode.GetActiveIter(out TreeIter itMode))
				return false;

			var mode = (PortForwardMode)storeMode.GetValue(itMode, COMBOBOX_VALUE);

			// Dynamic forwarding has no fixed target, so the destination host is blanked and the
			// port reset to the selector's DefaultPort, whatever the fields contain.
			if (mode == PortForwardMode.Dynamic)
			{
				destinationHost = string.Empty;
				destinationPort = butDestinationPort.DefaultPort;
			}

			// The form edits exactly one forward, so any earlier PortForwards array is replaced by
			// a single element.
			connection.Terminal.PortForwards = new[]
			{
				new PortForward(cbSourceAddress.Entry.Text, butSourcePort.Port, destinationHost, destinationPort, mode, string.Empty)
			};
		
			connection.Terminal.Host = this.txtHost.Text;
			connection.Terminal.HostPort = this.butPort.Port;
			// Username and password are saved only while their widgets are enabled; a disabled
			// field stores an empty string. AlwaysAskForPassword likewise needs the box both
			// checked and enabled.
			connection.Terminal.Username = this.txtUsername.Sensitive ? this.txtUsername.Text : string.Empty;
			connection.Terminal.Password = this.txtPassword.Sensitive ? this.txtPassword.Password : string.Empty;
			connection.Terminal.AlwaysAskForPassword = this.chkAlwaysAskPassword.Active && this.chkAlwaysAskPassword.Sensitive;
			connection.Terminal.ExpectedPasswordPrompt = this.txtPasswordPromptString.Text;
			connection.Terminal.UseSmartcard = this.chkUseSmartcard.Active;

			if (!cbCertificateMethod.GetActiveIter(out TreeIter itCertificateMethod))
				return false;

			// Without a smartcard, the method falls back to Auto and the PIN is cleared. The
			// certificate combo must still have a selection, or the save aborts.
			connection.Terminal.SmartcardCertificateMethod = chkUseSmartcard.Active ?
				(SmartCardCertificateMethod)storeCertificateMethod.GetValue(itCertificateMethod, COMBOBOX_VALUE) :
				SmartCardCertificateMethod.Auto;
			connection.Terminal.SmartcardPin = this.chkUseSmartcard.Active ? this.txtPIN.Password : string.Empty;

			// Saved as false whenever the view is not in VPN mode, even if the hidden box is
			// checked.
			connection.VPN.UseDynamicPort = IsVpn && this.chkUseDynamicPort.Active;

			if (!cbForceLocalhost.GetActiveIter(out TreeIter itForceLocalhost))
				return false;

			connection.VPN.ForceLocalhostWithDynamicPort = (DefaultBoolean)storeForceLocalhost.GetValue(itForceLocalhost, COMBOBOX_VALUE);


			if (!cbPrivateKeyType.GetActiveIter(out TreeIter itPrivateKeyType))
				return false;

			connection.Terminal.PrivateKeyType = (Daldevel.RemoteDesktopManager.PrivateKeyType)storePrivateKeyType.GetValue(itPrivateKeyType, COMBOBOX_VALUE);

			// Prompting for a passphrase applies only to key file and pasted key data. For every
			// other type the flag is forced to false.
			connection.Terminal.PrivateKeyPromptForPassPhrase = this.chkAlwaysPromptForPassphrase.Active && (connection.Terminal.PrivateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile || connection.Terminal.PrivateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData);
			// Cleared first; only the branches below that keep a passphrase write one back.
			connection.Terminal.PrivateKeyPassPhrase = string.Empty;

			// Each branch rewrites every key-related field, so data left over from an earlier key
			// type is erased. For example, switching from OpenSSHData to SSHAgent empties
			// PrivateKeyData.
			switch (connection.Terminal.PrivateKeyType)
			{
				case Daldevel.RemoteDesktopManager.PrivateKeyType.None:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.None;
					connection.PrivateKeyConnectionID = string.Empty;
					connection.PrivateKeySearchString = string.Empty;
					connection.Terminal.PrivateKeyFileName = string.Empty;
					connection.Terminal.PrivateKeyData = string.Empty;
					connection.Terminal.PrivateKeyPassPhrase = string.Empty;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile;
					connection.PrivateKeyConnectionID = string.Empty;
					connection.PrivateKeySearchString = string.Empty;
					connection.Terminal.PrivateKeyFileName = this.txtPrivateKeyFilename.Text;
					connection.Terminal.PrivateKeyData = string.Empty;
					// When the user chose to be prompted, no passphrase is stored.
					connection.Terminal.PrivateKeyPassPhrase = this.chkAlwaysPromptForPassphrase.Active ? string.Empty : this.txtPrivateKeyPassPhrase.Password;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData;
					connection.PrivateKeyConnectionID = string.Empty;
					connection.PrivateKeySearchString = string.Empty;
					// Uses the mirrored fields, not the text view, so the file name recorded when
					// the key was loaded from disk is kept too.
					connection.Terminal.PrivateKeyFileName = this.privateKeyFileName;
					connection.Terminal.PrivateKeyData = this.privateKeyData;
					connection.Terminal.PrivateKeyPassPhrase = this.chkAlwaysPromptForPassphrase.Active ? string.Empty : this.txtPrivateKeyPassPhrase.Password;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.RepositoryConnection:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.RepositoryConnection;
					// Comes from the PrivateKeyConnectionID property, which gives null when no
					// valid connection row is selected.
					connection.PrivateKeyConnectionID = this.PrivateKeyConnectionID;
					connection.PrivateKeySearchString = string.Empty;
					connection.Terminal.PrivateKeyFileName = string.Empty;
					connection.Terminal.PrivateKeyData = string.Empty;
					connection.Terminal.PrivateKeyPassPhrase = string.Empty;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.SSHAgent:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.SSHAgent;
					connection.PrivateKeyConnectionID = string.Empty;
					connection.PrivateKeySearchString = string.Empty;
					connection.Terminal.PrivateKeyFileName = string.Empty;
					connection.Terminal.PrivateKeyData = string.Empty;
					connection.Terminal.PrivateKeyPassPhrase = string.Empty;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.DatabaseConnection:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.DatabaseConnection;
					connection.PrivateKeyConnectionID = this.PrivateKeyConnectionID;
					connection.PrivateKeySearchString = string.Empty;
					connection.Terminal.PrivateKeyFileName = string.Empty;
					connection.Terminal.PrivateKeyData = string.Empty;
					connection.Terminal.PrivateKeyPassPhrase = string.Empty;
					break;
				case Daldevel.RemoteDesktopManager.PrivateKeyType.LocalSearch:
					connection.Terminal.PrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.LocalSearch;
					connection.PrivateKeyConnectionID = string.Empty;
					// LocalSearch stores only the search text typed into the name entry.
					connection.PrivateKeySearchString = this.txtPrivateKeyName.Text;
					connection.Terminal.PrivateKeyFileName = string.Empty;
					connection.Terminal.PrivateKeyData = string.Empty;
					connection.Terminal.PrivateKeyPassPhrase = string.Empty;
					break;
			}

			if (!cbProxyMode.GetActiveIter(out TreeIter itProxyMode))
				return false;

			// Each proxy mode below clears the fields that belong to the other modes. A mode that
			// matches none of the three branches leaves the proxy fields as they were.
			connection.Terminal.ProxyMode = (Daldevel.RemoteDesktopManager.ProxyMode)storeProxyMode.GetValue(itProxyMode, COMBOBOX_VALUE);

			//Linked proxy
			if (connection.Terminal.ProxyMode == Daldevel.RemoteDesktopManager.ProxyMode.GlobalProxySettings)
			{
				//reset
				connection.Terminal.LinkedProxyID = string.Empty;

				//Custom Proxy
				connection.Terminal.ProxyType = TelnetTerminalProxyType.None;
				connection.Terminal.ProxyHost = string.Empty;
				connection.Terminal.ProxyHostPort = 0;
				connection.Terminal.ProxyUsername = string.Empty;
				connection.Terminal.ProxyPassword = string.Empty;
				connection.Terminal.ProxyPromptForPassword = false;
				connection.Terminal.ProxyLocalHostConnections = false;
				connection.Terminal.ProxyDnsLookupType = TelnetTerminalDnsLookupType.None;
				connection.Terminal.ProxyTelnetCommand = string.Empty;
				connection.Terminal.ProxyExcludedHosts = string.Empty;
			}
			else if (connection.Terminal.ProxyMode == Daldevel.RemoteDesktopManager.ProxyMode.LinkedProxy)
			{
				// With no row selected, LinkedProxyID keeps whatever value it had before.
				if ( cbLinkedProxy.GetActiveIter(out TreeIter value))
				{
					var linkedProxy = storeLinkedProxy.GetValue(value, COMBOBOX_VALUE) as Connection;
					connection.Terminal.LinkedProxyID = linkedProxy?.ID.ToString() ?? string.Empty;
				}
				
				//Custom Proxy
				connection.Terminal.ProxyType = TelnetTerminalProxyType.None;
				connection.Terminal.ProxyHost = string.Empty;
				connection.Terminal.ProxyHostPort = 0;
				connection.Terminal.ProxyUsername = string.Empty;
				connection.Terminal.ProxyPassword = string.Empty;
				connection.Terminal.ProxyPromptForPassword = false;
				connection.Terminal.ProxyLocalHostConnections = false;
				connection.Terminal.ProxyDnsLookupType = TelnetTerminalDnsLookupType.None;
				connection.Terminal.ProxyTelnetCommand = string.Empty;
				connection.Terminal.ProxyExcludedHosts = string.Empty;
			}
			else if (connection.Terminal.ProxyMode == Daldevel.RemoteDesktopManager.ProxyMode.CustomProxy)
			{
				// Proxy type and DNS lookup change only when their combos have a selection;
				// otherwise the stored values stay.
				if (cbProxyType.GetActiveIter(out TreeIter value))
					connection.Terminal.ProxyType = (TelnetTerminalProxyType)storeProxyType.GetValue(value, COMBOBOX_VALUE);

				connection.Terminal.ProxyHost = txtProxyHost.Text;
				connection.Terminal.ProxyHostPort = butProxyPort.Port;
				connection.Terminal.ProxyUsername = txtProxyUsername.Text;
				connection.Terminal.ProxyPassword = txtProxyPassword.Password;
				connection.Terminal.ProxyPromptForPassword = chkAlwaysAskPassword2.Active;
				connection.Terminal.ProxyLocalHostConnections = chkConsiderProxyingLocalHostConnections.Active;

				if (cbProxyDnsLookup.GetActiveIter(out TreeIter value2))
					connection.Terminal.ProxyDnsLookupType = (TelnetTerminalDnsLookupType)storeProxyDnsLookup.GetValue(value2, COMBOBOX_VALUE);

				connection.Terminal.ProxyTelnetCommand = txtProxyTelnetCommand.Text;
				connection.Terminal.ProxyExcludedHosts = txtProxyExcludedHosts.Text;

				//reset linked proxy
				connection.Terminal.LinkedProxyID = string.Empty;
			}


			//SSH Gateway
			var listSshGateways = this.SshGatewaysList;

			// Both the flag and the list need the box checked and at least one row. For example, a
			// checked box with an empty list saves UseSSHGateway false and an empty array.
			connection.Terminal.UseSSHGateway = this.chkUseSSHGateway.Active && listSshGateways.Count > 0;
			connection.Terminal.SSHGateways = this.chkUseSSHGateway.Active && listSshGateways.Count > 0 ? listSshGateways.ToArray() : new SSHGateway[0];

			//reset old SSH Gateway
			connection.Terminal.SSHGatewayHost = string.Empty;
			connection.Terminal.SSHGatewayPort = 0;
			connection.Terminal.SSHGatewayUsername = string.Empty;
			connection.Terminal.SSHGatewayPassword = string.Empty;
			connection.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.None;
			connection.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
			connection.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
			connection.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
			connection.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
			connection.Terminal.SSHGatewayPrivateKeyType = Daldevel.RemoteDesktopManager.PrivateKeyType.None;
			connection.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
			connection.Terminal.SSHGatewayPrivateKeyFileName = string.Empty;
			connection.Terminal.SSHGatewayPrivateKeyData = string.Empty;
			connection.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
			// Unlike the other single-gateway fields, this one is reset to true rather than to an
			// empty or false value.
			connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
			connection.Terminal.SSHGatewayPrivateVaultString = string.Empty;
			connection.Terminal.SSHGatewayPublicKeyValue = string.Empty;
			connection.Terminal.SSHGatewayPublicKeyComment = string.Empty;

			//Log
			if (!cbLogPathType.GetActiveIter(out TreeIter itLogPathType))
				return false;

			// The log path type is saved even when logging is off. The custom path and file name
			// are kept only for their matching type while logging is on; otherwise they are
			// blanked.
			connection.Terminal.LogPathType = (TerminalLogPathType)storeLogPathType.GetValue(itLogPathType, COMBOBOX_VALUE);
			connection.Terminal.EnableLogging = chkEnableLogging.Active;
			connection.Terminal.LogPath = this.chkEnableLogging.Active && connection.Terminal.LogPathType == TerminalLogPathType.CustomLogPath ? this.txtLogPath.Text : string.Empty;
			connection.Terminal.LogFilename = this.chkEnableLogging.Active && connection.Terminal.LogPathType == TerminalLogPathType.CustomFileName ? this.txtLogFilename.Text : string.Empty;
			connection.Terminal.VerboseLevel = sbVerbose.ValueAsInt;

			//Advanced
			if (cbAlwaysAcceptFingerPrint.GetActiveIter(out TreeIter itAlwaysAcceptFingerPrint))
				connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = (DefaultBoolean)storeAlwaysAcceptFingerPrint.GetValue(itAlwaysAcceptFingerPrint, COMBOBOX_VALUE);

			if (cbInternetProtocol.GetActiveIter(out TreeIter itInternetProtocol))
				connection.Terminal.InternetProtocol = (Daldevel.RemoteDesktopManager.InternetProtocol)storeInternetProtocol.GetValue(itInternetProtocol, COMBOBOX_VALUE);

			if (cbInteractiveAuthenticationInTerminal.GetActiveIter(out TreeIter itInteractiveAuthenticationInTerminal))
				connection.Terminal.InteractiveAuthOnTerminal = (DefaultBoolean)storeInteractiveAuthenticationInTerminal.GetValue(itInteractiveAuthenticationInTerminal, COMBOBOX_VALUE);

			connection.Terminal.ShowLogs = this.chkShowLogs.Active;

			if (!cbAlgorithmSupportMode.GetActiveIter(out TreeIter itAlgorithmSupportMode))
				return false;

			connection.Terminal.AlgorithmSupportMode = (TerminalAlgorithmSupportMode)storeAlgorithmSupportMode.GetValue(itAlgorithmSupportMode, COMBOBOX_VALUE);

			// The custom algorithm lists survive only in CustomList mode; any other mode blanks
			// all four of them.
			if (connection.Terminal.AlgorithmSupportMode != TerminalAlgorithmSupportMode.CustomList)
			{
				connection.Terminal.SshAlgorithmCipherList = string.Empty;
				connection.Terminal.SshAlgorithmHostKeyList = string.Empty;
				connection.Terminal.SshAlgorithmKexList = string.Empty;
				connection.Terminal.SshAlgorithmMacList = string.Empty;
			}

			if (!cbMinimumDiffieHellmanKeySizeMode.GetActiveIter(out TreeIter itMinimumDiffieHellmanKeySizeMode))
				return false;

			var minimumDiffieHellmanKeySizeMode = (TerminalMinimumDiffieHellmanKeySizeMode)storeMinimumDiffieHellmanKeySizeMode.GetValue(itMinimumDiffieHellmanKeySizeMode, COMBOBOX_VALUE);

			connection.Terminal.MinimumDiffieHellmanKeySizeMode = minimumDiffieHellmanKeySizeMode;
			// Only SpecificValue keeps the spin button value. Every other mode stores 1024; for
			// example, switching away from SpecificValue with 4096 entered saves 1024.
			connection.Terminal.MinimumDiffieHellmanKeySizeValue = minimumDiffieHellmanKeySizeMode == TerminalMinimumDiffieHellmanKeySizeMode.SpecificValue ? sbMinimumDiffieHellmanKeySize.ValueAsInt : 1024;

			if (cbIgnoreSubstituteCharacter.GetActiveIter(out TreeIter itIgnoreSubstituteCharacter))
				connection.Terminal.IgnoreSubstituteCharacter = (DefaultBoolean)storeIgnoreSubstituteCharacter.GetValue(itIgnoreSubstituteCharacter, COMBOBOX_VALUE);

			// Always forced on for this connection type, whatever was stored before.
			connection.Terminal.CloseOnDisconnect = true;

			if (cbDisconnectAction.GetActiveIter(out TreeIter itDisconnectAction))
				connection.Terminal.DisconnectAction = (TerminalDisconnectAction)storeDisconnectAction.GetValue(itDisconnectAction, COMBOBOX_VALUE);

			connection.Terminal.ReconnectDelay = sbReconnectDelay.ValueAsInt;
			connection.Terminal.EnableTCPKeepalives = this.chkEnableTCPKeepalives.Active;
			connection.Terminal.TCPKeepaliveInterval = sbKeepaliveInterval.ValueAsInt;
			connection.Terminal.HideOnConnect = this.chkHideWhenConnectionSuccessful.Active;
			
			connection.Terminal.TryAgent = this.chkUseSshAuthenticationAgent.Active;
			connection.Terminal.AllowAgentForwarding = this.chkAllowSshAuthenticationAgentForwarding.Active;
			connection.Terminal.NoShell = this.chkNoShell.Active;
			connection.Terminal.SkipEnvironmentVariableSetup = this.chkSkipEnvironmentVariableSetup.Active;
			connection.Terminal.GssApiAuthentication = this.chkEnableGssApiAuthentication.Active;
			connection.Terminal.GssApiCredentialDelegation = this.chkEnableGssApiCredentialDelegation.Active;

			// Always saved as false; no control in this view sets it.
			connection.Terminal.SilentMode = false;
			
			if (cbDisplayErrorMessages.GetActiveIter(out TreeIter itDisplayErrorMessages))
				connection.Terminal.ErrorDisplayMode = (DefaultBoolean)storeDisplayErrorMessages.GetValue(itDisplayErrorMessages, COMBOBOX_VALUE);


			// Reaching this line means every required combo had a selection and all groups were
			// written.
			return true;
		}

		/// <summary>
		/// Checks the fields in a fixed order and reports only the first problem. It changes
		/// nothing on the connection.
		/// </summary>
		private bool CanSave()
		{
			if (string.IsNullOrEmpty(cbSourceAddress.Entry.Text))
			{
				UIManager.ShowValidationMessage(MsgResources.TheSourceCannotBeEmpty);
				return false;
			}

			// The destination is required only while its entry is enabled, so a disabled
			// destination field may stay empty.
			if (string.IsNullOrEmpty(txtDestinationHost.Text) && txtDestinationHost.Sensitive)
			{
				UIManager.ShowValidationMessage(MsgResources.TheDestinationCannotBeEmpty);
				return false;
			}

			// A host is needed unless UseHostRepository from the base view is true.
			if (string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
			{
				UIManager.ShowValidationMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			// With no key type selected, validation fails without showing any message.
			if (!cbPrivateKeyType.GetActiveIter(out TreeIter value))
				return false;

			var privateKeyType = (Daldevel.RemoteDesktopManager.PrivateKeyType)storePrivateKeyType.GetValue(value, COMBOBOX_VALUE);

			// Checks the text view's buffer, not the mirrored privateKeyData field that Save
			// writes.
			if (privateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHData && string.IsNullOrEmpty(txtPrivateKeyData.Buffer.Text))
			{
				// The page switch happens only if this view is itself a Notebook. The message is
				// shown either way.
				if ((object)this is Notebook notebook)
					notebook.Page = 1;
				UIManager.ShowValidationMessage(MsgResources.PrivateKeyDataIsRequired);
				return false;
			}

			if (privateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile && string.IsNullOrEmpty(txtPrivateKeyFilename.Text))
			{
				if ((object)this is Notebook notebook)
					notebook.Page = 1;
				UIManager.ShowValidationMessage(MsgResources.PrivateKeyFilenameIsRequired);
				return false;
			}


			// Variables in the path are expanded before the existence check. The unexpanded text
			// is what Save stores.
			if (privateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile && !File.Exists(VariableManager.ExpandVariables(this.txtPrivateKeyFilename.Text)))
			{
				if ((object)this is Notebook notebook)
					notebook.Page = 1;
				UIManager.ShowValidationMessage(MsgResources.PrivateKeyFileDoesNotExist);
				return false;
			}


			// The log path and file name are checked only while logging is enabled, and only the
			// one matching the selected path type.
			if (this.chkEnableLogging.Active)
			{
				if (!cbLogPathType.GetActiveIter(out value))
					return false;

				switch ((TerminalLogPathType)storeLogPathType.GetValue(value, COMBOBOX_VALUE))
				{
					case TerminalLogPathType.CustomLogPath:

						if (string.IsNullOrEmpty(txtLogPath.Text))
						{
							if ((object)this is Notebook notebook)
								notebook.Page = 5;
							UIManager.ShowValidationMessage(MsgResources.TheLogFilePathIsRequired);
							return false;
						}
						break;

					case TerminalLogPathType.CustomFileName:

						if (string.IsNullOrEmpty(txtLogFilename.Text))
						{
							if ((object)this is Notebook notebook)
								notebook.Page = 5;
							UIManager.ShowValidationMessage(MsgResources.TheLogFileNameIsRequired);
							return false;
						}
						break;
				}
			}

			return true;
		}

		/// <summary>
		/// All four generator handlers open the same password generator. An empty result, such as a
		/// cancelled dialog, leaves the target field unchanged.
		/// </summary>
		void OnPasswordGenerator(System.Object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true, null);

			if (string.IsNullOrEmpty(password))
				return;

			txtPassword.Password = password;
		}

		void OnPINGenerator(System.Object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true, null);

			if (string.IsNullOrEmpty(password))
				return;

			txtPIN.Password = password;
		}

		void OnPrivateKeyPassPhraseGenerator(System.Object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true, null);

			if (string.IsNullOrEmpty(password))
				return;

			txtPrivateKeyPassPhrase.Password = password;
		}

		void OnProxyPasswordGenerator(System.Object sender, EventArgs args)
		{
			var password = UIManager.ShowPasswordGenerator(true, null);

			if (string.IsNullOrEmpty(password))
				return;

			txtProxyPassword.Password = password;
		}

		/// <summary>
		/// Opens the user's personal private key editor; the form fields here are not touched.
		/// </summary>
		void OnEditPersonalPrivateKey(System.Object sender, EventArgs args)
		{
			ActionManager.EditMyPersonalPrivateKey();
		}

		/// <summary>
		/// Offers exactly the connections already in the private key connection combo. The choice
		/// is applied through the PrivateKeyConnectionID setter, which selects the matching row.
		/// </summary>
		void OnBrowsePrivateKeyRepository(System.Object sender, EventArgs args)
		{
			var select = new SelectEntryWindow
			{
				HeaderTitle = UIResources.gbPrivateKey
			};

			var connections = new List<Connection>();

			storePrivateKeyConnectionID.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
			{
				if (!(model.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
					return false;

				connections.Add(conn);
				return false;
			});

			select.LoadConnectionList(connections.ToArray());

			try
			{
				if (select.Run() != (int)ResponseType.Ok)
					return;

				PrivateKeyConnectionID = select.SelectedConnection.ID.ToString();
			}
			finally
			{
				// The finally block destroys the dialog on every path, including the early return
				// on a non-OK response.
				select.Destroy();
			}
		}

		/// <summary>
		/// What happens to the chosen file depends on the selected key type. For OpenSSHKeyFile
		/// only the path is put in the filename entry; for any other type the file is read and its
		/// text, plus the path, is loaded as key data.
		/// </summary>
		void OnPrivateKey(System.Object sender, EventArgs args)
		{
			if (!cbPrivateKeyType.GetActiveIter(out TreeIter value))
				return;

			var exts = FilterConsts.PRIVATE_KEY_FILTER_PPK_ALL;

			var dialog = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept);

			dialog.SetCurrentFolder(System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
			dialog.Filter = new FileFilter();
			// Each extension becomes a "*.ext" pattern on a single filter.
			Array.ForEach(exts, (ext) => dialog.Filter.AddPattern("*." + ext));

			try
			{
				if (dialog.Run() != (int)ResponseType.Accept || string.IsNullOrWhiteSpace(dialog.Filename))
					return;

				string file = dialog.Filename;

				if ((Daldevel.RemoteDesktopManager.PrivateKeyType)storePrivateKeyType.GetValue(value, COMBOBOX_VALUE) == Daldevel.RemoteDesktopManager.PrivateKeyType.OpenSSHKeyFile)
				{
					txtPrivateKeyFilename.Text = file;
				}
				else
				{
					txtPrivateKeyData.Buffer.Text = FileUtils.ReadAllText(file);
					// The buffer and the mirrored fields are updated together, so Save and the
					// view and clear handlers all see the loaded key.
					this.privateKeyData = txtPrivateKeyData.Buffer.Text;
					this.privateKeyFileName = file;
				}

				// Refreshes the private key controls only after a file was accepted.
				OnSetControlStatesPrivateKey(sender, args);
			}
			finally
			{
				dialog.Destroy();
			}
		}

		/// <summary>
		/// Does nothing while no key data is held.
		/// </summary>
		void OnViewPrivateKeyData(System.Object sender, EventArgs args)
		{
			if (string.IsNullOrEmpty(this.privateKeyData))
				return;

			var dialog = new ShowPrivateKeyWindow
			{
				PrivateKeyData = this.privateKeyData
			};

			dialog.Run();
			dialog.Destroy();
		}

		void OnClearPrivateKeyData(System.Object sender, EventArgs args)
		{
			// Asks for confirmation only when there is data to lose. A declined prompt keeps the
			// buffer and both mirrored fields.
			if (!string.IsNullOrEmpty(this.privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations, false, System.Windows.Forms.MessageBoxIcon.Asterisk))
				return;

			txtPrivateKeyData.Buffer.Text = string.Empty;
			this.privateKeyData = string.Empty;
			this.privateKeyFileName = string.Empty;
		}

		void OnPastePrivateKeyData(System.Object sender, EventArgs args)
		{
			if (!string.IsNullOrEmpty(this.privateKeyData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations, false, System.Windows.Forms.MessageBoxIcon.Asterisk))
				return;

			txtPrivateKeyData.Buffer.Text = ClipboardManager.GetText();
			this.privateKeyData = txtPrivateKeyData.Buffer.Text;
			// Pasted data has no source file, so the stored file name is cleared.
			this.privateKeyFileName = string.Empty;
		}

		void OnGenerateKeyPrivateKeyData(System.Object sender, EventArgs args)
		{
			var dialog = new SSHKeyGeneratorWindow(this.connection);

			try
			{
				if (dialog.Run() != (int)ResponseType.Ok)
					return;

				// The text changes only on OK and only when a key was actually generated. The
				// stored file name is left as it was.
				if (!dialog.PrivateKeyGenerated)
					return;

				this.txtPrivateKeyData.Buffer.Text = dialog.PrivateKeyText;
				this.privateKeyData = txtPrivateKeyData.Buffer.Text;
			}
			finally
			{
				dialog.Destroy();
			}
		}

		/// <summary>
		/// Lists every connection of type Proxy. The chosen one is selected in cbLinkedProxy only
		/// if a row in storeLinkedProxy has the same ID; otherwise the selection stays unchanged.
		/// </summary>
		void OnBrowseProxyLink(System.Object sender, EventArgs args)
		{
			var select = new SelectEntryWindow
			{
				HeaderTitle = UIResources.lblProxy
			};

			select.LoadConnectionList(ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.Proxy).ToArray());

			try
			{
				if (select.Run() != (int)ResponseType.Ok || select.SelectedConnection == null)
					return;

				var selectedConnection = select.SelectedConnection;
				storeLinkedProxy.Foreach((model, path, iter) =>
				{
					if (!(model.GetValue(iter, COMBOBOX_VALUE) is Connection conn))
						return false;

					if (selectedConnection.ID != conn.ID)
						return false;

					cbLinkedProxy.SetActiveIter(iter);
					return true;
				});
			}
			finally
			{
				select.Destroy();
			}
		}

		void OnAddSSHGateway(System.Object sender, EventArgs args)
		{
			// Starts from a new, empty SSHGateway and appends the edited result as a new last row.
			var dialog = new EditSSHGatewayWindow(new SSHGateway(), this.connection);

			try
			{
				if (dialog.Run() != (int)ResponseType.Ok)
					return;

				var gateway = dialog.GetSSHGateway();
				storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
			}
			finally
			{
				dialog.Destroy();
			}

			// Runs after the dialog is destroyed, whether or not a gateway was added.
			OnSetControlStatesSshGateway(sender, args);
		}

		void OnEditSSHGateway(System.Object sender, EventArgs args)
		{
			if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
				return;

			if (!(storeSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway gateway))
				return;

			var dialog = new EditSSHGatewayWindow(gateway, this.connection);

			try
			{
				if (dialog.Run() != (int)ResponseType.Ok)
					return;

				var value = dialog.GetSSHGateway();
				// Replaces the row in place, so the gateway keeps its position in the order.
				storeSSHGateway.SetValues(iter, value.Host, value.Port, value);
			}
			finally
			{
				dialog.Destroy();
			}

			OnSetControlStatesSshGateway(sender, args);
		}

		void OnDeleteSSHGateway(System.Object sender, EventArgs args)
		{
			if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
				return;

			// Removes the row only after a Yes answer to the warning.
			if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) != System.Windows.Forms.DialogResult.Yes)
				return;

			storeSSHGateway.Remove(ref iter);

			OnSetControlStatesSshGateway(sender, args);
		}

		void OnMoveUpSSHGateway(System.Object sender, EventArgs args)
		{
			if (!tvSSHGateway.Selection.GetSelected(out TreeIter currentIter))
				return;

			// Works on a copy of the iterator so the selected row's own iterator stays valid for
			// MoveBefore.
			var prevIter = currentIter;

			storeSSHGateway.IterPrevious(ref prevIter);
			storeSSHGateway.MoveBefore(currentIter, prevIter);
			
			OnSetControlStatesSshGateway(sender, args);
		}

		void OnMoveDownSSHGateway(System.Object sender, EventArgs args)
		{
			if (!tvSSHGateway.Selection.GetSelected(out TreeIter currentIter))
				return;

			// Mirrors the move-up handler, stepping a copy forward and moving the selected row
			// after it.
			var nextIter = currentIter;

			storeSSHGateway.IterNext(ref nextIter);
			storeSSHGateway.MoveAfter(currentIter, nextIter);

			OnSetControlStatesSshGateway(sender, args);
		}

		/// <summary>
		/// The chosen file path goes into txtLogPath, and the log controls are refreshed.
		/// </summary>
		void OnBrowseLogPath(System.Object sender, System.EventArgs args)
		{
			var exts = FilterConsts.LOG_FILTER;

			var dialog = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept);

			dialog.SetCurrentFolder(System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
			dialog.Filter = new FileFilter();
			Array.ForEach(exts, (ext) => dialog.Filter.AddPattern("*." + ext));

			try
			{
				if (dialog.Run() != (int)ResponseType.Accept || string.IsNullOrWhiteSpace(dialog.Filename))
					return;

				txtLogPath.Text = dialog.Filename;
				OnSetControlStatesLogs(sender, args);
			}
			finally
			{
				dialog.Destroy();
			}
		}

		/// <summary>
		/// The dialog reads from and writes to the connection directly, so its changes are applied
		/// on OK even before Save is called.
		/// </summary>
		void OnAlgorithmSupportSettings(System.Object sender, System.EventArgs args)
		{
			var dialog = new TerminalAlgorithmSupportSettingsWindow();
			dialog.LoadConnectionInControls(this.connection);

			try
			{
				if (dialog.Run() != (int)ResponseType.Ok)
					return;

				dialog.SaveConnectionFromControls(this.connection);
			}
			finally
			{
				dialog.Destroy();
			}
		}

		/// <summary>
		/// The whole gateway frame follows the check box. Edit and Delete need a selected row; Up
		/// and Down also need a row above or below it.
		/// </summary>
		void OnSetControlStatesSshGateway(System.Object sender, EventArgs args)
		{
			frmSSHGatewayList.Sensitive = chkUseSSHGateway.Active;

			//Buttons Actions
			if (!tvSSHGateway.Selection.GetSelected(out TreeIter iter))
			{
				butEditSSHGateway.Sensitive = false;
				butDeleteSSHGateway.Sensitive = false;
				butMoveUpSSHGateway.Sensitive = false;
				butMoveDownSSHGateway.Sensitive = false;
				return;
			}

			butEditSSHGateway.Sensitive = true;
			butDeleteSSHGateway.Sensitive = true;

			var previousIter = iter;
			var upIter = iter;

			// Copies are stepped so the selected iterator stays put. upIter is moved to the next
			// row, and a false result means the selection is the first or last row.
			var resultUp = storeSSHGateway.IterPrevious(ref previousIter);
			var resultDown = storeSSHGateway.IterNext(ref upIter);

			butMoveUpSSHGateway.Sensitive = resultUp;
			butMoveDownSSHGateway.Sensitive = resultDown;
		}

		/// <summary>
		/// The custom algorithm button and the key size box appear only for the modes that use
		/// them; the keepalive interval is editable only while keepalives are on.
		/// </summary>
		void OnSetControlStatesAdvanced(object sender, EventArgs args)
		{
			if (cbAlgorithmSupportMode.GetActiveIter(out TreeIter value))
				butAlgorithmSupportSettings.Visible = (TerminalAlgorithmSupportMode)storeAlgorithmSupportMode.GetValue(value, COMBOBOX_VALUE) == TerminalAlgorithmSupportMode.CustomList;

			if (cbMinimumDiffieHellmanKeySizeMode.GetActiveIter(out TreeIter value2))
				boxMinimumDiffieHellmanKeySize.Visible = (TerminalMinimumDiffieHellmanKeySizeMode)storeMinimumDiffieHellmanKeySizeMode.GetValue(value2, COMBOBOX_VALUE) == TerminalMinimumDiffieHellmanKeySizeMode.SpecificValue;

			boxKeepaliveInterval.Sensitive = chkEnableTCPKeepalives.Active;

			// The note about the entry's private key being ignored appears when either agent
			// option is checked.
			boxTheEntrysPrivateKeyWillBeIgnoredToAvoidConflictWithTheAgent.Visible = chkUseSshAuthenticationAgent.Active || chkAllowSshAuthenticationAgentForwarding.Active;
		}

		/// <summary>
		/// This and the similar bool helpers below each return true when the given value equals the
		/// one stored on the connection.
		/// </summary>
		bool CertifityMethod(SmartCardCertificateMethod value)
		{
			return value == connection.Terminal.SmartcardCertificateMethod;
		}

		bool ForceLocalhostWithDynamicPort(DefaultBoolean value)
		{
			return value == connection.VPN.ForceLocalhostWithDynamicPort;
		}

		bool PrivateKeyType(Daldevel.RemoteDesktopManager.PrivateKeyType value)
		{
			return value == connection.Terminal.PrivateKeyType;
		}

		bool ProxyMode(Daldevel.RemoteDesktopManager.ProxyMode value)
		{
			return value == connection.Terminal.ProxyMode;
		}

		bool ProxyType(TelnetTerminalProxyType value)
		{
			return value == connection.Terminal.ProxyType;
		}

		bool ProxyDnsLookup(TelnetTerminalDnsLookupType value)
		{
			return value == connection.Terminal.ProxyDnsLookupType;
		}

		/// <summary>
		/// Appends the proxy as a row and selects it when it is the connection found for the stored
		/// LinkedProxyID. The lookup runs again for each appended row.
		/// </summary>
		void AppendLinkedProxy(Connection conn)
		{
			TreeIter tvValueIter = storeLinkedProxy.AppendValues(conn.NameFull, conn);
			var linkedProxy = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.Terminal.LinkedProxyID);

			if ((linkedProxy != null) && (conn == linkedProxy))
			{
				cbLinkedProxy.SetActiveIter(tvValueIter);
			}
		}

		void AppendSSHGateway(SSHGateway gateway)
		{
			// The port is stored as text here, in the same column position the add and edit
			// handlers use.
			storeSSHGateway.AppendValues(gateway.Host, gateway.Port.ToString(), gateway);
		}

		bool LogPathType(TerminalLogPathType value)
		{
			return value == connection.Terminal.LogPathType;
		}

		bool InternetProtocol(Daldevel.RemoteDesktopManager.InternetProtocol value)
		{
			return value == connection.Terminal.InternetProtocol;
		}

		bool InteractiveAuthentificationInTerminal(DefaultBoolean value)
		{
			return value == connection.Terminal.InteractiveAuthOnTerminal;
		}

		bool DisconnectAction(TerminalDisconnectAction value)
		{
			return value == connection.Terminal.DisconnectAction;
		}

		bool DisplayErrorMessage(DefaultBoolean value)
		{
			return value == connection.Terminal.ErrorDisplayMode;
		}

		bool AlwaysAcceptFingerPrint(DefaultBoolean value)
		{
			return value == connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean;
		}

		bool AlgorithmSupportMode(TerminalAlgorithmSupportMode value)
		{
			return value == connection.Terminal.AlgorithmSupportMode;
		}

		bool MinimumDiffieHellmanKeySizeMode(TerminalMinimumDiffieHellmanKeySizeMode value)
		{
			return value == connection.Terminal.MinimumDiffieHellmanKeySizeMode;
		}

		bool IgnoreSubstituteCharacter(DefaultBoolean value)
		{
			return value == connection.Terminal.IgnoreSubstituteCharacter;
		}

		/// <summary>
		/// This and AppendRepositoryConnectionID add the same two-column row: the full name for
		/// display, then the Connection read back by PrivateKeyConnectionID.
		/// </summary>
		void AppendPrivateKeyConnectionID(Connection conn)
		{
			storePrivateKeyConnectionID.AppendValues(conn.NameFull, conn);
		}

		void AppendRepositoryConnectionID(Connection conn)
		{
			storePrivateKeyConnectionID.AppendValues(conn.NameFull, conn);
		}
	}
}
