/*
 * Edits the VNC settings of an Apple Remote Desktop connection in a GTK form. LoadSettings fills
 * the widgets from connection.VNC, populating each combo box from an enum or key list and
 * selecting the stored value. While the user works, the event handlers change the port, host,
 * password and display-number visibility. Save validates the form and copies every widget back
 * into connection.VNC. The port is kept in the port field rather than in a widget, so the button
 * label only mirrors it, and OptionChanged toggles widget sensitivity that Save later uses to
 * decide which values to blank.
 */
namespace Client.Views.Connections.ConnectionSettings
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using Gtk;
	using Helpers;
	using Controls;
	using Connections;
	using Windows.Select;
	using Daldevel.RemoteDesktopManager;
	using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Kernel;
	using Interfaces;
	using System.Linq;

	[EditorForTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor))]
	public partial class ARDConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
	{
		#region  Constants

		/// <summary>
		/// The usual VNC port. While the port equals this value, the port button shows its
		/// translated default label instead of a number.
		/// </summary>
		private const int DEFAULT_PORT = 5900;

		#endregion

		#region  Fields

		[Builder.Object] private readonly Button btnPort, butPasswordGenerator, butRevealPassword, butBrowseHost;
		[Builder.Object] private readonly Entry txtHost, txtUsername;
		private readonly PasswordEntry txtPassword;
		[Builder.Object] private readonly CheckButton chkScaled, chkViewOnly, chkRequestSharedSession, chkDisableClipboard, chkEmulateThreeButton, chkSwapMouseButtons;
		[Builder.Object] private readonly ComboBox cbScreen, cbAuthenticationType, cbPreferredEncoding, cbMouseCursor;
		[Builder.Object] private readonly ComboBox cbAlt, cbControl, cbShift, cbWindows, cbCommand;
		/// <summary>
		/// The key symbols offered in each modifier-key combo box (Alt, Control, Shift, Windows) by
		/// LoadSettings.
		/// </summary>
		private readonly VNCKeySymbol[] availableVNCKeys;
		/// <summary>
		/// Authentication types left out of cbAuthenticationType when LoadSettings populates it.
		/// </summary>
		private readonly VNCAuthentificationType[] rejectListAuthTypes;
		[Builder.Object] private readonly SpinButton sbCustomCompressionLevel, sbJPEGCompressionLevel, sbDisplayNo;
		[Builder.Object] private readonly RadioButton rbAskOtherLoginToShareDisplay, rbShareTheDisplay, rbConnectToVirtualDisplay;
		[Builder.Object] private readonly Box boxPort;
		[Builder.Object] private readonly Label lblDisplayNo;
		private readonly Connection connection;
		/// <summary>
		/// The current port and the value Save stores. It is needed because btnPort's label shows
		/// translated text, not a number, for the default port.
		/// </summary>
		private int port;

		#endregion

		#region  Constructor
		/// <summary>
		/// Delegates to the overload that takes a GTK builder, passing one from BuilderHelper.
		/// </summary>
		public ARDConnectionSettingsView(Connection connection)
		: this(connection, BuilderHelper.CreateBuilder())
		{ }

		#endregion

		#region  Properties
		/// <summary>
		/// Set only through OptionChanged. When true, a new connection may be saved without a host.
		/// </summary>
		bool UseHostRepository { get; set; }
		#endregion
		/// <summary>
		/// Option names other than the two handled ones are ignored, as are values of an unexpected
		/// type.
		/// </summary>
		public void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case nameof(Connection.CredentialConnectionID):
					if (option is CredentialSourceMode cred)
					{
						// Only Custom mode enables the credential widgets. In any other mode they
						// turn insensitive, and Save then stores an empty username and password.
						bool isCustomMode = (cred == CredentialSourceMode.Custom);

						txtUsername.Sensitive = isCustomMode;
						txtPassword.Sensitive = isCustomMode;
						butPasswordGenerator.Sensitive = isCustomMode;
						butRevealPassword.Sensitive = isCustomMode;
					}
					break;
				case nameof(Connection.UseHostRepository):
					if (option is bool sUseHostRepository)
					{
						UseHostRepository = sUseHostRepository;
						// Disabling the host entry also makes Save store an empty host.
						txtHost.Sensitive = !UseHostRepository;
						butBrowseHost.Sensitive = !UseHostRepository;
					}
					break;
			}
		}

		#region  Method
		public override bool Save()
		{
			// A new connection needs a host unless the host repository is used. An existing
			// connection may be saved with an empty host.
			if (ConnectionEditMode == ConnectionEditMode.New && string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
			{
				UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
				return false;
			}

			// Insensitive credential fields are cleared before copying, so values typed before the
			// credential source changed are not kept.
			txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
			txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;

			connection.VNC.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
			connection.VNC.Port = port;
			connection.VNC.MsUser = txtUsername.Text;
			connection.VNC.MsPassword = txtPassword.Password;
			connection.VNC.Scaled = chkScaled.Active;
			// In each combo box, column 1 holds the enum value. With no active item, the stored
			// value is left unchanged.
			if (cbScreen.GetActiveIter(out var iter))
			{
				connection.VNC.SelectDisplayMode = (VNCSelectDisplayMode)cbScreen.Model.GetValue(iter, 1);
			}
			// The display index is saved even when its spin button is hidden.
			connection.VNC.SelectDisplayIndex = sbDisplayNo.ValueAsInt;
			connection.VNC.ViewOnly = chkViewOnly.Active;
			connection.VNC.RequestSharedSession = chkRequestSharedSession.Active;
			connection.VNC.DisableClipboard = chkDisableClipboard.Active;
			if (cbAuthenticationType.GetActiveIter(out iter))
			{
				connection.VNC.AuthentificationType = (VNCAuthentificationType)cbAuthenticationType.Model.GetValue(iter, 1);
			}

			// The radio buttons are checked in order: ask-other-login first, then share-display.
			// If neither is active, virtual display is saved.
			connection.VNC.ARDSessionSelectRequestType = rbAskOtherLoginToShareDisplay.Active ?
				ARDSessionSelectRequestType.AskOtherUserLogin :
				rbShareTheDisplay.Active
				? ARDSessionSelectRequestType.ShareDisplay
				: ARDSessionSelectRequestType.VirtualDisplay;
			
			if (cbMouseCursor.GetActiveIter(out iter))
			{
				connection.VNC.MouseCursorMode = (VNCCursorMode)cbMouseCursor.Model.GetValue(iter, 1);
			}

			connection.VNC.EmulateThreeButton = chkEmulateThreeButton.Active;
			connection.VNC.SwapMouseButtons = chkSwapMouseButtons.Active;
			if (cbPreferredEncoding.GetActiveIter(out iter))
			{
				connection.VNC.PreferredEncoding = (VNCEncoding)cbPreferredEncoding.Model.GetValue(iter, 1);
			}

			connection.VNC.CustomCompressionLevel = sbCustomCompressionLevel.ValueAsInt;
			connection.VNC.JPEGCompressionLevel = sbJPEGCompressionLevel.ValueAsInt;
			if (cbAlt.GetActiveIter(out iter))
			{
				Object v = cbAlt.Model.GetValue(iter, 1);
				connection.VNC.AltKeySymbol = (VNCKeySymbol)v;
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

		private void BrowseHosts(Object sender, EventArgs args)
		{
			// A null or empty result from the host picker leaves the current host text in place.
			string host = UIService.SelectHost();
			if (!string.IsNullOrEmpty(host))
			{
				txtHost.Text = host;
			}
		}

		private void LoadSettings(Connection connection)
		{
			// Each PopulateLocalized call fills the combo box and activates the item whose value
			// matches the stored setting.
			EnumHelper.PopulateLocalized(cbScreen, value => value == connection.VNC.SelectDisplayMode);
			if (cbScreen.GetActiveIter(out TreeIter iter))
			{
				// The display-number label and spin button are visible only when the selected mode
				// is Index.
				bool visibility = ((VNCSelectDisplayMode)cbScreen.Model.GetValue(iter, 1) == VNCSelectDisplayMode.Index);
				lblDisplayNo.Visible = visibility;
				sbDisplayNo.Visible = visibility;
			}

			sbDisplayNo.Value = connection.VNC.SelectDisplayIndex;
			EnumHelper.PopulateLocalized(cbMouseCursor, value => value == connection.VNC.MouseCursorMode);
			EnumHelper.PopulateLocalized(cbPreferredEncoding, value => value == connection.VNC.PreferredEncoding);
			EnumHelper.PopulateLocalized(cbAuthenticationType, value => value == connection.VNC.AuthentificationType, rejectListAuthTypes);
			EnumHelper.PopulateLocalizedFromList(cbAlt, availableVNCKeys, value => value == connection.VNC.AltKeySymbol);
			EnumHelper.PopulateLocalizedFromList(cbControl, availableVNCKeys, value => value == connection.VNC.CtrlKeySymbol);
			EnumHelper.PopulateLocalizedFromList(cbShift, availableVNCKeys, value => value == connection.VNC.ShiftKeySymbol);
			EnumHelper.PopulateLocalizedFromList(cbWindows, availableVNCKeys, value => value == connection.VNC.WindowskeySymbol);
			txtHost.Text = connection.VNC.Host;
			// For a non-default port the button shows the number. For the default port the label
			// from the builder stays.
			if (connection.VNC.Port != DEFAULT_PORT)
			{
				btnPort.Label = connection.VNC.Port.ToString();
			}

			port = connection.VNC.Port;
			txtUsername.Text = connection.VNC.MsUser;
			txtPassword.Password = connection.VNC.MsPassword;
			chkScaled.Active = connection.VNC.Scaled;
			chkViewOnly.Active = connection.VNC.ViewOnly;
			chkDisableClipboard.Active = connection.VNC.DisableClipboard;
			chkRequestSharedSession.Active = connection.VNC.RequestSharedSession;
			chkEmulateThreeButton.Active = connection.VNC.EmulateThreeButton;
			chkSwapMouseButtons.Active = connection.VNC.SwapMouseButtons;
			sbCustomCompressionLevel.Value = connection.VNC.CustomCompressionLevel;
			sbJPEGCompressionLevel.Value = connection.VNC.JPEGCompressionLevel;
			rbShareTheDisplay.Active = connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.ShareDisplay;
			rbConnectToVirtualDisplay.Active = connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.VirtualDisplay;
			rbAskOtherLoginToShareDisplay.Active = connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.AskOtherUserLogin;
		}

		/// <summary>
		/// GeneratePort returns -1 to signal no change, and the port is then kept. For example,
		/// with port 5900 a result of 5901 sets the label to "5901", while a result of 5900
		/// restores the translated default label.
		/// </summary>
		private void PortGenerator(object sender, EventArgs args)
		{
			int result = UIService.GeneratePort(port);
			port = (result == -1) ? port : result;
			btnPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture) : port.ToString();
		}

		/// <summary>
		/// Repeats the visibility rule from LoadSettings whenever the screen mode changes.
		/// </summary>
		private void OnScreenChoiceChange(Object sender, EventArgs args)
		{
			if (cbScreen.GetActiveIter(out TreeIter iter))
			{
				bool visibility = ((VNCSelectDisplayMode)cbScreen.Model.GetValue(iter, 1) == VNCSelectDisplayMode.Index);
				lblDisplayNo.Visible = visibility;
				sbDisplayNo.Visible = visibility;
			}
		}

		[SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
		private void SelectPort(Object sender, EventArgs args)
		{
			PortSelectionWindow view = new PortSelectionWindow(DEFAULT_PORT, port);
			// The translated text shown on the button when the default port is in effect.
			string defaultPortString = LocalizationManager.Source.GetTranslationWithNull(btnPort.Name, LocalizationManager.UICulture);
			int result = view.Run();
			switch (result)
			{
				// Apply takes the port entered in the dialog. Accept resets it to the dialog's
				// default port. Any other response leaves the port untouched.
				case (int)ResponseType.Apply:
					port = view.Port;
					btnPort.Label = port == DEFAULT_PORT ? defaultPortString : port.ToString();
					break;
				case (int)ResponseType.Accept:
					port = view.DefaultPort;
					btnPort.Label = defaultPortString;
					break;
			}

			// The dialog is destroyed after every response, including cancel.
			view.Destroy();
		}

		private void ShowPasswordGenerator(object sender, EventArgs args)
		{
			String password = UIManager.ShowPasswordGenerator(true);
			// An empty result from the password generator keeps the existing password.
			txtPassword.Password = !String.IsNullOrEmpty(password) ? password : txtPassword.Password;
		}

		private void OnHostChanged(object sender, EventArgs args)
		{
			// Reports the new host text to OptionChangeManager on each edit of the host entry.
			OptionChangeManager.SignalChanges(this, nameof(Host), this.txtHost.Text);
		}
		#endregion
	}
}
