/*
 * Edits the dashboard settings of one Connection in a GTK form loaded through a Builder. The
 * constructor wires the widgets and shows a license warning. When the product is not licensed it
 * also disables the settings notebook. Then LoadSettings copies the connection's stored values
 * into the widgets and fills the credential pickers from the global connection list. Save runs
 * CanSave first and, only if every check passes, copies the widgets back into
 * connection.SolroTiarkDashboard. The psmServerConnectionId field links LoadSettings, the PSM
 * browse and clear handlers, validation and Save, because the PSM text box only shows the server's
 * name.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Security;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings {
	/// <summary>
	/// The view reads its values from the Connection given to the constructor once, at
	/// construction, and writes them back only in Save, so edits stay in the widgets until Save
	/// succeeds.
	/// </summary>
	[EditorForTypeDescriptor(typeof(SolroTiarkDashboardConnectionTypeDescriptor))]
	public class SolroTiarkDashboardConnectionSettingsView : BaseConnectionSettingsView {
		/// <summary>
		/// Every list store here has the display text in column 0 and the stored value in column 1,
		/// matching the AppendValues(name, value) calls and the GetValue reads.
		/// </summary>
		private const int COMBOBOX_COLUMN_NAME = 0;
		private const int COMBOBOX_COLUMN_VALUE = 1;

		#region GTK Builder Variables

		[Builder.Object]
		private readonly Grid gridInvalidLicense;
		[Builder.Object]
		private readonly Image imgInvalidLicense;
		[Builder.Object]
		private readonly Label lblTitle;
		[Builder.Object]
		private readonly Notebook notebookSettings;

		[Builder.Object]
		private readonly Entry txtURL;
		[Builder.Object]
		private readonly Entry txtVirtualDirectory;

		[Builder.Object]
		private readonly ComboBox cbApiVersion;
		[Builder.Object]
		private readonly ListStore storeApiVersion;
		[Builder.Object]
		private readonly ComboBox cbAuthenticationMode;
		[Builder.Object]
		private readonly ListStore storeAuthenticationMode;

		[Builder.Object]
		private readonly ComboBox cbDashboardAuthenticationMode;
		[Builder.Object]
		private readonly ListStore storeDashboardAuthenticationMode;

		[Builder.Object]
		private readonly ComboBox cbAuthenticationCredentialAAM;
		[Builder.Object]
		private readonly ListStore storeAuthenticationCredentialAAM;

		[Builder.Object]
		private readonly Entry txtUsername;
		/// <summary>
		/// Has no Builder.Object attribute because Autoconnect does not fill it; the constructor
		/// builds it by hand around the raw entry and its visibility button.
		/// </summary>
		private readonly PasswordEntry txtPassword;
		[Builder.Object]
		private readonly CheckButton chkAppendRSASecurIDCodeToPassword;
		[Builder.Object]
		private readonly ComboBox cbRSASecurIDCredential;
		[Builder.Object]
		private readonly ListStore storeRSASecurIDCredential;

		[Builder.Object]
		private readonly Entry txtAAMUserVaultSearch;

		[Builder.Object]
		private readonly SizeGroup sgCustom;

		[Builder.Object]
		private readonly CheckButton chkAllowConnectPVWA;
		[Builder.Object]
		private readonly TextView txtConnectionComponents;

		[Builder.Object]
		private readonly CheckButton chkAllowConnectPSM;
		[Builder.Object]
		private readonly Entry txtPSMServer;
		[Builder.Object]
		private readonly Button butBrowsePSMServer;

		[Builder.Object]
		private readonly CheckButton chkAllowConnectHost;

		[Builder.Object]
		private readonly CheckButton chkAskForReason;

		[Builder.Object]
		private readonly CheckButton chkAskForTicketNumber;
		[Builder.Object]
		private readonly Entry txtTicketingSystem;
		#endregion
		private readonly Connection connection;
		/// <summary>
		/// ID of the chosen PSM server connection, kept apart from txtPSMServer, which holds only
		/// the display name. Only LoadSettings, OnBrowsePSMServer and OnClearPSMServer set it.
		/// </summary>
		private string psmServerConnectionId;

		public SolroTiarkDashboardConnectionSettingsView(Connection connection) :
			this(connection, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// The order matters: Autoconnect fills the Builder.Object fields before anything touches
		/// them, and txtPassword must exist before LoadSettings assigns its Password.
		/// </summary>
		private SolroTiarkDashboardConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect( this );
			BuilderHelper.Translate( this );
			imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage( SvgNames.Error, ImagePaletteType.Accent ).ToPixbuf();
			lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(
				ProductLicense.ProductTypes.RpamReconnect,
				ProductLicense.ProductNames.RpamReconnect );

			this.connection = connection;

			// TouchConnection ties the password entry to the edited connection.
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")))
			{
				TouchConnection = this.connection
			};

			// When the product is unlicensed, the warning grid shows and the notebook is made
			// insensitive, so the settings can be seen but not edited.
			gridInvalidLicense.Visible = !RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RpamReconnect, false);
			notebookSettings.Sensitive = !gridInvalidLicense.Visible;

			LoadSettings();
		}

		/// <summary>
		/// Falls back to InteractiveUsernamePassword when no row is active. CanSave and Save then
		/// apply that mode's rules and fields.
		/// </summary>
		private SolroTiarkDashboardAuthenticationMode DashboardCredentialMode {
			get {
				if (!cbDashboardAuthenticationMode.GetActiveIter(out var iter)) {
					return SolroTiarkDashboardAuthenticationMode.InteractiveUsernamePassword;
				}
				return (SolroTiarkDashboardAuthenticationMode)storeDashboardAuthenticationMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			}
		}

		/// <summary>
		/// Returns null when nothing is selected, including when the stored ID matched no
		/// connection during LoadSettings.
		/// </summary>
		private Connection AAMConnection {
			get {
				if (!cbAuthenticationCredentialAAM.GetActiveIter(out var iter)) {
					return null;
				}
				return storeAuthenticationCredentialAAM.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			}
		}

		private Connection RSASecurIDConnection {
			get {
				if (!cbRSASecurIDCredential.GetActiveIter(out var iter)) {
					return null;
				}
				return storeRSASecurIDCredential.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
			}
		}

		/// <summary>
		/// Returns true without writing anything when the connection is not a dashboard connection,
		/// so the caller is not blocked. Returns false only when CanSave rejects the input, and in
		/// that case the connection is left unchanged.
		/// </summary>
		public override bool Save() {
			if (connection.ConnectionType != ConnectionType.SolroTiarkDashboard)
				return true;

			if (!CanSave()) {
				return false;
			}

			//Save SolroTiark Connection Dialog
			connection.SolroTiarkDashboard.Host = txtURL.Text;
			connection.SolroTiarkDashboard.VirtualDirectory = txtVirtualDirectory.Text;

			// A combo with no active row leaves the stored AuthenticationMode as it was instead of
			// resetting it.
			if (cbAuthenticationMode.GetActiveIter(out var authIter)) {
				connection.SolroTiarkDashboard.AuthenticationMode = (SolroTiarkAuthenticationMode)storeAuthenticationMode.GetValue(authIter, COMBOBOX_COLUMN_VALUE);
			}

			if (cbApiVersion.GetActiveIter(out var apiIter)) {
				connection.SolroTiarkDashboard.Version = (SolroTiarkApiVersion)storeApiVersion.GetValue(apiIter, COMBOBOX_COLUMN_VALUE);
			}

			connection.SolroTiarkDashboard.DashboardAuthenticationMode = DashboardCredentialMode;
			// Every mode-specific field is cleared first. The switch below then writes only the
			// fields of the chosen mode, so values typed under another mode are not persisted. For
			// example, saving in Automatic mode stores only the vault search string and leaves
			// username and password empty.
			connection.SolroTiarkDashboard.Username = string.Empty;
			connection.SolroTiarkDashboard.Password = string.Empty;
			connection.SolroTiarkDashboard.SolroTiarkAppendRSASecurIDCodeToPassword = false;
			connection.SolroTiarkDashboard.SolroTiarkRSASecurIDConnectionID = string.Empty;
			connection.SolroTiarkDashboard.AAMUserVaultSearchString = string.Empty;
			connection.SolroTiarkDashboard.SolroTiarkAAMConnectionID = string.Empty;

			switch (connection.SolroTiarkDashboard.DashboardAuthenticationMode) {
				case SolroTiarkDashboardAuthenticationMode.InteractiveUsernamePassword:
					connection.SolroTiarkDashboard.Username = txtUsername.Text;
					connection.SolroTiarkDashboard.Password = txtPassword.Password;
					connection.SolroTiarkDashboard.SolroTiarkAppendRSASecurIDCodeToPassword = chkAppendRSASecurIDCodeToPassword.Active;
					// An unselected SecurID combo stores an empty string rather than null.
					connection.SolroTiarkDashboard.SolroTiarkRSASecurIDConnectionID = RSASecurIDConnection?.ID.ToString() ?? string.Empty;
					break;

				case SolroTiarkDashboardAuthenticationMode.InteractiveSSO:
					connection.SolroTiarkDashboard.SolroTiarkAAMConnectionID = AAMConnection?.ID.ToString() ?? string.Empty;
					break;

				case SolroTiarkDashboardAuthenticationMode.Automatic:
					connection.SolroTiarkDashboard.AAMUserVaultSearchString = txtAAMUserVaultSearch.Text;
					break;
			}

			//Save SolroTiark Features
			connection.SolroTiarkDashboard.AllowConnectHost = chkAllowConnectHost.Active;

			connection.SolroTiarkDashboard.AskForReason = chkAskForReason.Active;

			connection.SolroTiarkDashboard.AskForTicket = chkAskForTicketNumber.Active;
			// The ticketing system text, the PSM server fields and the component list are stored
			// only while their checkbox is active; otherwise empty values are written.
			connection.SolroTiarkDashboard.TicketingSystem = chkAskForTicketNumber.Active ? txtTicketingSystem.Text : string.Empty;			

			connection.SolroTiarkDashboard.AllowConnectPSM = chkAllowConnectPSM.Active;
			connection.SolroTiarkDashboard.PSMServerConnectionID = chkAllowConnectPSM.Active && !string.IsNullOrEmpty(psmServerConnectionId) ? psmServerConnectionId : string.Empty;
			connection.SolroTiarkDashboard.PSMServerConnectionName = chkAllowConnectPSM.Active && !string.IsNullOrEmpty(txtPSMServer.Text) ? txtPSMServer.Text : string.Empty;

			connection.SolroTiarkDashboard.AllowConnectPVWA = chkAllowConnectPVWA.Active;
			// Newlines are normalised to CRLF before splitting, and blank lines are dropped. For
			// example, a buffer of "A\n\nB\n" is saved as the two entries A and B.
			connection.SolroTiarkDashboard.ComponentList = chkAllowConnectPVWA.Active ? txtConnectionComponents.Buffer.Text.Replace("\n", "\r\n")
				.SplitLines().Where(l => !string.IsNullOrWhiteSpace(l)).ToArray() : Array.Empty<String>();

			return true;
		}

		private bool CanSave() {
			// The license check comes first, so no field message appears for an unlicensed
			// product.
			if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RpamReconnect, true)) {
				return false;
			}

			if (string.IsNullOrEmpty(txtURL.Text)) {
				UIManager.ShowValidationMessage(MsgResources.TheUrlIsRequired);
				return false;
			}

			// Automatic mode has no credential checks here; only URL, PSM and component rules
			// apply to it.
			switch (DashboardCredentialMode) {
				case SolroTiarkDashboardAuthenticationMode.InteractiveUsernamePassword: {
						if (string.IsNullOrEmpty(txtUsername.Text)) {
							UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
							return false;
						} else if (string.IsNullOrEmpty(txtPassword.Password)) {
							UIManager.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
							return false;
						} else if (chkAppendRSASecurIDCodeToPassword.Active && RSASecurIDConnection == null) {
							UIManager.ShowValidationMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
							return false;
						}
						break;
					}

				case SolroTiarkDashboardAuthenticationMode.InteractiveSSO: {
						if (AAMConnection is null) {
							UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
							return false;
						}
						break;
					}
			}

			// Checks the stored ID, not the visible name, so a server name typed by hand without
			// browsing still fails.
			if (chkAllowConnectPSM.Active && string.IsNullOrEmpty(psmServerConnectionId)) {
				UIManager.ShowValidationMessage(MsgResources.ThePSMServerIsRequired);
				return false;
			}

			// Checks only that the buffer is not empty. A buffer holding only blank lines passes
			// here but saves an empty component list.
			if (chkAllowConnectPVWA.Active && string.IsNullOrEmpty(txtConnectionComponents.Buffer.Text)) {
				UIManager.ShowValidationMessage(MsgResources.AtLeastOneComponentMustBeEntered);
				return false;
			}

			return true;
		}

		private void LoadSettings() {
			txtURL.Text = connection.SolroTiarkDashboard.Host;
			txtVirtualDirectory.Text = connection.SolroTiarkDashboard.VirtualDirectory;

			//SolroTiark Connection Dialog
			EnumHelper.PopulateLocalized<SolroTiarkAuthenticationMode>( cbAuthenticationMode, value => value == connection.SolroTiarkDashboard.AuthenticationMode);
			EnumHelper.PopulateLocalized<SolroTiarkDashboardAuthenticationMode>( cbDashboardAuthenticationMode, value => value == connection.SolroTiarkDashboard.DashboardAuthenticationMode );
			// The API version combo is given an explicit list of values, and the active row is the
			// version resolved by GetAPIVersion rather than the raw stored field.
			EnumHelper.PopulateLocalized( cbApiVersion, value => value == SolroTiarkDashboardManager.GetAPIVersion(connection.SolroTiarkDashboard),
				new []{ SolroTiarkApiVersion.V10_2, SolroTiarkApiVersion.V11_1 });

			// Relabels only the Automatic row so that it also names the V12_1 text. Returning true
			// stops the GTK Foreach at that row; false moves on to the next row.
			storeApiVersion.Foreach((model, path, iter) => {
				if ((SolroTiarkApiVersion)model.GetValue(iter, COMBOBOX_COLUMN_VALUE) != SolroTiarkApiVersion.Automatic)
					return false;

				model.SetValue(iter,COMBOBOX_COLUMN_NAME,
					LocalizationManager.GetEnumText( SolroTiarkApiVersion.Automatic ) + " (" +
					LocalizationManager.GetEnumText( SolroTiarkApiVersion.V12_1 ) +
					")");

				return true;
			});

			// Lists only credential provider connections of the SecurID type and selects the one
			// whose ID string equals the stored ID. If none matches, the combo stays unselected.
			foreach (var connectionRSASecurID in ConnectionManager.Connections.Where(c => c != null && c.ConnectionType == ConnectionType.CredentialProviderConnection && c.Credentials.CredentialType == CredentialResolverConnectionType.RSASecurID)) {
				var iter = storeRSASecurIDCredential.AppendValues(connectionRSASecurID.Name, connectionRSASecurID);

				if (connection.SolroTiarkDashboard.SolroTiarkRSASecurIDConnectionID == connectionRSASecurID.ID.ToString()) {
					cbRSASecurIDCredential.SetActiveIter(iter);
				}
			}

			// The same pattern for the AAM credentials; the stored AAM ID is matched against each
			// candidate's ID string.
			foreach (var connectionAAM in ConnectionManager.Connections.Where(c => c != null && c.ConnectionType == ConnectionType.CredentialProviderConnection && c.Credentials.CredentialType == CredentialResolverConnectionType.SolroTiarkAAM)) {
				var iter = storeAuthenticationCredentialAAM.AppendValues(connectionAAM.Name, connectionAAM);

				if (connection.SolroTiarkDashboard.SolroTiarkAAMConnectionID == connectionAAM.ID.ToString()) {
					cbAuthenticationCredentialAAM.SetActiveIter(iter);
				}
			}

			// Fills only the text fields of the stored mode. InteractiveSSO needs nothing here
			// because its combo was already selected above.
			switch (connection.SolroTiarkDashboard.DashboardAuthenticationMode) {
				case SolroTiarkDashboardAuthenticationMode.InteractiveUsernamePassword: {
						txtUsername.Text = connection.SolroTiarkDashboard.Username;
						txtPassword.Password = connection.SolroTiarkDashboard.Password;
						chkAppendRSASecurIDCodeToPassword.Active = connection.SolroTiarkDashboard.SolroTiarkAppendRSASecurIDCodeToPassword;
						break;
					}
				case SolroTiarkDashboardAuthenticationMode.InteractiveSSO: {
						break;
					}
				case SolroTiarkDashboardAuthenticationMode.Automatic: {
						txtAAMUserVaultSearch.Text = connection.SolroTiarkDashboard.AAMUserVaultSearchString;
						break;
					}
			}

			//SolroTiark Features
			chkAllowConnectHost.Active = connection.SolroTiarkDashboard.AllowConnectHost;

			chkAskForReason.Active = connection.SolroTiarkDashboard.AskForReason;

			chkAskForTicketNumber.Active = connection.SolroTiarkDashboard.AskForTicket;
			txtTicketingSystem.Text = connection.SolroTiarkDashboard.TicketingSystem;

			chkAllowConnectPSM.Active = connection.SolroTiarkDashboard.AllowConnectPSM;
			// Restores the ID together with the name so that a reopened, unchanged form still
			// passes the PSM check in CanSave.
			psmServerConnectionId = connection.SolroTiarkDashboard.PSMServerConnectionID;
			txtPSMServer.Text = connection.SolroTiarkDashboard.PSMServerConnectionName;

			chkAllowConnectPVWA.Active = connection.SolroTiarkDashboard.AllowConnectPVWA;
			
			// Stored components are appended one per line to the buffer. When the list is null or
			// empty, a fixed default list of five component names is shown instead.
			if (!ArrayUtils.IsNullOrEmpty(connection.SolroTiarkDashboard.ComponentList)) {
				foreach (var cpn in connection.SolroTiarkDashboard.ComponentList) {
					txtConnectionComponents.Buffer.Text += cpn + Environment.NewLine;
				}
			} else {
				txtConnectionComponents.Buffer.Text = "PSM-RDP\nPSM-SSH\nPSM-TOAD\nPSMSQLPlus\nPSMVSPHERE";
			}
		}

		void OnInvalidLicenseHelp(object sender, EventArgs args) {
			TrackingManager.OpenUrl( "https://help.vendor.example/redirection/baed4c79-ac9c-4e8f-a4a7-66c8e1a1d58d", TrackingManager.CampaignHelp );
		}

		void OnAppendRSASecurIDToggle(object sender, EventArgs args) {
			// The SecurID credential combo is usable only while the append option is checked.
			cbRSASecurIDCredential.Sensitive = chkAppendRSASecurIDCodeToPassword.Active;
		}

		void OnBrowsePSMServer(object sender, EventArgs args) {
			// Candidates come from the current UI engine's connections and are limited to PSM
			// server connections. When there are none, an error is shown and no window opens.
			var connections = EngineCurrencyManager.CurrentUIEngine.Connections.Where(c => c.ConnectionType == ConnectionType.PsmServer)
				.ToArray();

			if (connections.Length == 0) {
				UIManager.ShowErrorMessage(MsgResources.YouDontHaveAnyPSMServersConfiguredInThisVault);
			} else {
				var selectConnectionWindow = new SelectEntryWindow();
				selectConnectionWindow.LoadConnectionList(connections);

				// Run blocks until the window closes. Anything other than OK leaves the current
				// selection unchanged. The finally block destroys the window on every path,
				// including cancel.
				try {
					if (selectConnectionWindow.Run() != (int)ResponseType.Ok)
						return;

					psmServerConnectionId = selectConnectionWindow.SelectedConnection.ID.ToString();
					txtPSMServer.Text = selectConnectionWindow.SelectedConnection.Name;
				} finally {
					selectConnectionWindow.Destroy();
				}
			}
		}

		/// <summary>
		/// Clears the name and the ID together. With PSM still enabled, CanSave then asks for a
		/// server.
		/// </summary>
		void OnClearPSMServer(object sender, EventArgs args) {
			txtPSMServer.Text = string.Empty;
			psmServerConnectionId = string.Empty;
		}

		void OnAskForTicketNumberToggle(object sender, EventArgs args) {
			txtTicketingSystem.Sensitive = chkAskForTicketNumber.Active;
		}

		void OnAllowConnectPVWAToggle(object sender, EventArgs args) {
			txtConnectionComponents.Sensitive = chkAllowConnectPVWA.Active;
		}

		/// <summary>
		/// Only the browse button follows the PSM checkbox; the server text box itself is not
		/// toggled here.
		/// </summary>
		void OnAllowConnectPSMToggle(object sender, EventArgs args) {
			butBrowsePSMServer.Sensitive = chkAllowConnectPSM.Active;
		}

		/// <summary>
		/// A null or empty result from the generator leaves the current password unchanged.
		/// </summary>
		void OnShowPasswordGenerator(object sender, EventArgs args) {
			var password = UIManager.ShowPasswordGenerator(true);

			if (!string.IsNullOrEmpty(password))
				txtPassword.Password = password;
		}
	}
}
