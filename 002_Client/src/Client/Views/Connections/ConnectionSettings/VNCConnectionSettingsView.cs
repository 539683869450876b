/*
 * Edits the VNC part of a Connection in a GTK form loaded from a Builder layout. It holds two
 * password entries: the VNC password, and an account password used with the user name and domain.
 * Combos are filled from enums, or from a fixed list of key symbols, with the stored value
 * preselected. The port lives in a field rather than a widget: the generator and the selection
 * dialog change it, and the button label shows the number only when it differs from the default.
 * Save checks the host for new connections, blanks disabled credential fields, then copies every
 * widget and the port back. Each host edit is broadcast through OptionChangeManager.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Shared;
using Gtk;
using System;
using Builder = Gtk.Builder;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
	[EditorForTypeDescriptor(typeof(VNCConnectionTypeDescriptor))]
	public class VNCConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
	{
		/// <summary>
		/// The default port is shown as the button's translated label rather than as a number.
		/// </summary>
		const int DEFAULT_PORT = 5900;

		[Builder.Object]
		private readonly Button btnPort;

		[Builder.Object]
		private readonly Button butHost;

		[Builder.Object]
		private readonly Entry txtHost;

		[Builder.Object]
		private readonly Entry txtUsername;

		[Builder.Object]
		private readonly Entry txtDomain;

		[Builder.Object]
		private readonly Entry txtProxy;

		[Builder.Object]
		private readonly CheckButton chkScaled;

		[Builder.Object]
		private readonly CheckButton chkViewOnly;

		[Builder.Object]
		private readonly CheckButton chkDisableClipboard;

		[Builder.Object]
		private readonly CheckButton chkEmulateThreeButton;

		[Builder.Object]
		private readonly CheckButton chkSwapMouseButtons;

		[Builder.Object]
		private readonly CheckButton chkTrackMouseMovement;

		[Builder.Object]
		private readonly ComboBox cbPreferredEncoding;

		[Builder.Object]
		private readonly ComboBox cbColorDepth;

		[Builder.Object]
		private readonly ComboBox cbMouseCursor;

		[Builder.Object]
		private readonly ComboBox cbRenderingEngine;

		[Builder.Object]
		private readonly ComboBox cbAlt;

		[Builder.Object]
		private readonly ComboBox cbControl;

		[Builder.Object]
		private readonly ComboBox cbShift;

		[Builder.Object]
		private readonly ComboBox cbWindows;

		[Builder.Object]
		private readonly ComboBox cbCommand;

		[Builder.Object]
		private readonly SpinButton sbCustomCompressionLevel;

		[Builder.Object]
		private readonly SpinButton sbJPEGCompressionLevel;

		[Builder.Object]
		private readonly SizeGroup grpCredentialConnectionID;

		private readonly PasswordEntry txtVNCPassword;
		private readonly PasswordEntry txtPassword;
		/// <summary>
		/// Key symbols offered by the four modifier-key combos. The constructor sets it before
		/// LoadSettings uses it.
		/// </summary>
		private readonly VNCKeySymbol[] availableVNCKeys;
		private readonly Connection connection;

		/// <summary>
		/// The port being edited. After loading, only PortGenerator and SelectPort change it, and
		/// Save copies it as is.
		/// </summary>
		private int port;

		public VNCConnectionSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Set by OptionChanged. When true, Save accepts an empty host.
		/// </summary>
		private bool UseHostRepository { get; set; }

		public void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case "CredentialConnectionID":
					// Every widget in the size group follows the credential mode together: enabled
					// only for direct entry.
					if (option is CredentialSourceMode mode)
						foreach (Widget w in grpCredentialConnectionID.Widgets)
							w.Sensitive = mode == CredentialSourceMode.CredentialEntry;
					break;

				case "UseHostRepository":
					if (option is bool b)
					{
						UseHostRepository = b;
						// Greying out the host makes Save store an empty host.
						txtHost.Sensitive = !b;
						butHost.Sensitive = !b;
					}
					break;
			}
		}

		public override bool Save()
		{
			// Only new connections require a host. For example, with mode New, host "" and
			// UseHostRepository false, Save shows the error, returns false and writes nothing to
			// the connection.
			if (ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
			{
				UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
				return false;
			}
			
			// The widgets themselves are cleared, not just the saved values. A disabled field
			// therefore ends up empty both in the form and in the connection.
			txtDomain.Text = txtDomain.Sensitive ? txtDomain.Text : string.Empty;
			txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
			txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;
			txtVNCPassword.Password = txtVNCPassword.Sensitive ? txtVNCPassword.Password : string.Empty;

			connection.VNC.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
			connection.VNC.Port = port;
			connection.VNC.Password = txtVNCPassword.Password;
			connection.VNC.MsUser = txtUsername.Text;
			connection.VNC.MsDomain = txtDomain.Text;
			connection.VNC.MsPassword = txtPassword.Password;
			connection.VNC.Scaled = chkScaled.Active;
			connection.VNC.ViewOnly = chkViewOnly.Active;
			connection.VNC.DisableClipboard = chkDisableClipboard.Active;
			connection.VNC.EmulateThreeButton = chkEmulateThreeButton.Active;
			connection.VNC.SwapMouseButtons = chkSwapMouseButtons.Active;
			connection.VNC.TrackMouseMovement = chkTrackMouseMovement.Active;
			connection.VNC.CustomCompressionLevel = sbCustomCompressionLevel.ValueAsInt;
			connection.VNC.JPEGCompressionLevel = sbJPEGCompressionLevel.ValueAsInt;
			connection.VNC.ProxyHost = txtProxy.Text;

			// Each combo with no active row leaves its stored value unchanged. Column 1 of each
			// model holds the enum value that is cast back.
			if (cbColorDepth.GetActiveIter(out var iter))
			{
				connection.VNC.ScreenColorDepth = (VNCColorDepth)cbColorDepth.Model.GetValue(iter, 1);
			}

			if (cbMouseCursor.GetActiveIter(out iter))
			{
				connection.VNC.MouseCursorMode = (VNCCursorMode)cbMouseCursor.Model.GetValue(iter, 1);
			}

			if (cbPreferredEncoding.GetActiveIter(out iter))
			{
				connection.VNC.PreferredEncoding = (VNCEncoding)cbPreferredEncoding.Model.GetValue(iter, 1);
			}

			if (cbAlt.GetActiveIter(out iter))
			{
				object option = cbAlt.Model.GetValue(iter, 1);
				connection.VNC.AltKeySymbol = (VNCKeySymbol)option;
			}

			if (cbControl.GetActiveIter(out iter))
			{
				connection.VNC.CtrlKeySymbol = (VNCKeySymbol)cbControl.Model.GetValue(iter, 1);
			}

			if (cbShift.GetActiveIter(out iter))
			{
				connection.VNC.ShiftKeySymbol = (VNCKeySymbol)cbShift.Model.GetValue(iter, 1);
			}

			if (cbWindows.GetActiveIter(out iter))
			{
				connection.VNC.WindowskeySymbol = (VNCKeySymbol)cbWindows.Model.GetValue(iter, 1);
			}

			return true;
		}

		private void BrowseHosts(object sender, EventArgs args)
		{
			// An empty or null selection keeps the current host text.
			var selectedHosts = UIService.SelectHost();
			if (!string.IsNullOrEmpty(selectedHosts))
				txtHost.Text = selectedHosts;
		}

		private VNCConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			// Autoconnect binds the Builder.Object fields and handlers, so it must come before any
			// field use below.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.connection = connection;

			var showpswd = builder.GetRawOwnedObject("butShowPassword");
			var showpswdvnc = builder.GetRawOwnedObject("butShowPasswordVNC");

			new PasswordVisibilityButton(showpswd);
			new PasswordVisibilityButton(showpswdvnc);

			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butShowPassword") as Button)
			{
				TouchConnection = this.connection
			};

			txtVNCPassword = new PasswordEntry(builder.GetRawOwnedObject("txtVNCPassword"), builder.GetObject("butShowPasswordVNC") as Button)
			{
				TouchConnection = this.connection
			};

			new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
			new PasswordStrengthEntry(builder.GetRawOwnedObject("txtVNCPasswordStrength"), txtVNCPassword);

			// The order here is the order of rows in the Alt, Control, Shift and Windows combos.
			availableVNCKeys = new VNCKeySymbol[]
			{
				VNCKeySymbol.NONE,
				VNCKeySymbol.ALT,
				VNCKeySymbol.SHIFT,
				VNCKeySymbol.CTRL,
				VNCKeySymbol.START,
				VNCKeySymbol.BACKSPACE,
				VNCKeySymbol.CONTENTMENU,
				VNCKeySymbol.CTRL_ALT_DEL,
				VNCKeySymbol.DEL,
				VNCKeySymbol.DOWN,
				VNCKeySymbol.END,
				VNCKeySymbol.ENTER,
				VNCKeySymbol.ESC,
				VNCKeySymbol.F1,
				VNCKeySymbol.F2,
				VNCKeySymbol.F3,
				VNCKeySymbol.F4,
				VNCKeySymbol.F5,
				VNCKeySymbol.F6,
				VNCKeySymbol.F7,
				VNCKeySymbol.F8,
				VNCKeySymbol.F9,
				VNCKeySymbol.F10,
				VNCKeySymbol.F11,
				VNCKeySymbol.F12,
				VNCKeySymbol.HOME,
				VNCKeySymbol.INSERT,
				VNCKeySymbol.LEFT,
				VNCKeySymbol.PRINT,
				VNCKeySymbol.RIGHT,
				VNCKeySymbol.SCROLLLOCK,
				VNCKeySymbol.TAB,
				VNCKeySymbol.UP,
			};

			// Must follow the key list above, because LoadSettings passes availableVNCKeys to four
			// combos.
			LoadSettings(connection);
		}

		private void LoadSettings(Connection connection)
		{
			EnumHelper.PopulateLocalized<VNCColorDepth>(cbColorDepth, value => value == connection.VNC.ScreenColorDepth);
			EnumHelper.PopulateLocalized<VNCCursorMode>(cbMouseCursor, value => value == connection.VNC.MouseCursorMode);
			EnumHelper.PopulateLocalized<VNCEncoding>(cbPreferredEncoding, value => value == connection.VNC.PreferredEncoding);
			EnumHelper.PopulateLocalizedFromList<VNCKeySymbol>(cbAlt, availableVNCKeys, value => value == connection.VNC.AltKeySymbol);
			EnumHelper.PopulateLocalizedFromList<VNCKeySymbol>(cbControl, availableVNCKeys, value => value == connection.VNC.CtrlKeySymbol);
			EnumHelper.PopulateLocalizedFromList<VNCKeySymbol>(cbShift, availableVNCKeys, value => value == connection.VNC.ShiftKeySymbol);
			EnumHelper.PopulateLocalizedFromList<VNCKeySymbol>(cbWindows, availableVNCKeys, value => value == connection.VNC.WindowskeySymbol);

			txtHost.Text = connection.VNC.Host;

			// At the default port the button keeps its layout label. For example, 5901 is shown as
			// "5901".
			if (connection.VNC.Port != DEFAULT_PORT)
				btnPort.Label = connection.VNC.Port.ToString();

			// The port is copied into the field whatever its value, so Save writes it back
			// unchanged unless it is edited.
			port = connection.VNC.Port;

			txtVNCPassword.Password = connection.VNC.Password;
			txtUsername.Text = connection.VNC.MsUser;
			txtDomain.Text = connection.VNC.MsDomain;
			txtPassword.Password = connection.VNC.MsPassword;
			chkScaled.Active = connection.VNC.Scaled;
			chkViewOnly.Active = connection.VNC.ViewOnly;
			chkDisableClipboard.Active = connection.VNC.DisableClipboard;
			chkEmulateThreeButton.Active = connection.VNC.EmulateThreeButton;
			chkSwapMouseButtons.Active = connection.VNC.SwapMouseButtons;
			chkTrackMouseMovement.Active = connection.VNC.TrackMouseMovement;
			sbCustomCompressionLevel.Value = connection.VNC.CustomCompressionLevel;
			sbJPEGCompressionLevel.Value = connection.VNC.JPEGCompressionLevel;
			txtProxy.Text = connection.VNC.ProxyHost;
		}

		private void PortGenerator(object sender, EventArgs args)
		{
			// The current port is passed to GeneratePort in an array. A result of -1 keeps the old
			// port, and the label is refreshed either way.
			var newPort = UIService.GeneratePort(new[] { port });
			this.port = (newPort == -1) ? this.port : newPort;

			btnPort.Label = (this.port == DEFAULT_PORT) ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : this.port.ToString();
		}

		private void SelectPort(object sender, EventArgs args)
		{
			// The dialog is given the default port and the current port.
			PortSelectionWindow window = new PortSelectionWindow(DEFAULT_PORT, port);
			var defaultLabel = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);

			int result = window.Run();

			// Apply takes the port chosen in the dialog, and it shows the default label if that
			// port is 5900. Accept resets the port to the dialog's default. Any other response
			// leaves the port and label unchanged.
			if (result == (int)ResponseType.Apply)
			{
				port = window.Port;
				btnPort.Label = (this.port == DEFAULT_PORT) ? defaultLabel : this.port.ToString();
			}
			else if (result == (int)ResponseType.Accept)
			{
				port = window.DefaultPort;
				btnPort.Label = defaultLabel;
			}

			// Reached on every response, so the dialog is destroyed whether or not a port was
			// taken.
			window.Destroy();
		}

		private void ShowPasswordGenerator(object sender, EventArgs args)
		{
			string pass = UIManager.ShowPasswordGenerator();
			// Fills the account password. A null or empty result keeps the current value.
			txtPassword.Password = !string.IsNullOrEmpty(pass) ? pass : txtPassword.Password;
		}

		private void ShowPasswordGeneratorVNC(object sender, EventArgs args)
		{
			string pass = UIManager.ShowPasswordGenerator();
			// Same as the handler above, but for the VNC password.
			txtVNCPassword.Password = !string.IsNullOrEmpty(pass) ? pass : txtVNCPassword.Password;
		}

		private void OnHostChanged(object sender, EventArgs args)
		{
			// Each edit sends the option name "Host" and the current text, including an empty
			// string.
			OptionChangeManager.SignalChanges(this, "Host", txtHost.Text);
		}
	}
}
