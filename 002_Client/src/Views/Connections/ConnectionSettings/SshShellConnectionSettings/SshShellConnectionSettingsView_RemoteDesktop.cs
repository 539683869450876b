/*
 * Holds the shared base for the SSH shell settings pages and the page for advanced terminal
 * options: protocol, interactive authentication, verbosity, keepalives, fingerprint, agent use and
 * session logging. The constructor builds widgets from a builder and fills them from the
 * connection; toggle and change handlers keep dependent widgets enabled or visible. Save validates
 * the logging path and combo selections while writing values into the connection's terminal
 * settings, returning false to signal the page could not be saved.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
	/// <summary>
	/// Common contract for the SSH shell settings pages: each wraps a native widget handle and
	/// writes its values into a connection through Save, where false means the page did not
	/// complete saving.
	/// </summary>
	public abstract class BaseSshShellConnectionSettingsView : Container
	{
		public abstract Boolean Save(Connection connection);

		protected BaseSshShellConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}
	}

	public class SshShellConnectionSettingsAdvancedView : BaseSshShellConnectionSettingsView
	{
		/// <summary>
		/// Column 1 of each list store holds the enum value for the row.
		/// </summary>
		private const Int32 COMBOBOX_INDEX_VALUE = 1;

#pragma warning disable CS0649, CS0169
		[Builder.Object] private readonly ComboBox cbInternetProtocol;
		[Builder.Object] private readonly ListStore internetProtocolStore;
		[Builder.Object] private readonly ComboBox cbInteractiveAuthentication;
		[Builder.Object] private readonly ListStore interactiveAuthenticationStore;
		[Builder.Object] private readonly SpinButton spinVerbose;
		[Builder.Object] private readonly CheckButton ckbCloseOnDisconnectOrError;
		[Builder.Object] private readonly CheckButton ckbEnableTCPKeepalives;
		[Builder.Object] private readonly CheckButton ckbSendKeepalivePings;
		[Builder.Object] private readonly SpinButton spinKeepalivePings;
		[Builder.Object] private readonly CheckButton ckbAlwaysAcceptFingerprint;
		[Builder.Object] private readonly CheckButton ckbUseSshAuthenticationAgent;
		[Builder.Object] private readonly Box boxSshAuthenticationInfo;
		[Builder.Object] private readonly CheckButton ckbAllowSshAuthenticationAgentForwarding;
		[Builder.Object] private readonly CheckButton ckbEnableLogging;
		[Builder.Object] private readonly Entry txtLogPath;
		[Builder.Object] private readonly ComboBox cbLogMode;
		[Builder.Object] private readonly ListStore logModeStore;
		[Builder.Object] private readonly Button butLogPathBrowse;
		[Builder.Object] private readonly ComboBox cbLogOverwriteMode;
		[Builder.Object] private readonly ListStore logOverwriteModeStore;
#pragma warning restore CS0649, CS0169

		public SshShellConnectionSettingsAdvancedView(Connection connection)
			: this(connection, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Autoconnect fills the [Builder.Object] fields, so it must precede Translate and
		/// LoadSettings.
		/// </summary>
		private SshShellConnectionSettingsAdvancedView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);

			this.LoadSettings(connection);
		}

		/// <summary>
		/// Falls back to Append when no log mode row is active.
		/// </summary>
		private TerminalLogMode CurrentLogMode
		{
			get
			{
				if (cbLogMode.GetActiveIter(out var iter))
				{
					return (TerminalLogMode)this.logModeStore.GetValue(iter, COMBOBOX_INDEX_VALUE);
				}

				return TerminalLogMode.Append;
			}
		}

		public override Boolean Save(Connection connection)
		{
			// Logging enabled with an empty path is rejected before anything is written.
			if (this.ckbEnableLogging.Active && String.IsNullOrEmpty(this.txtLogPath.Text))
			{
				UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
				return false;
			}

			// Each missing combo selection returns false at its point, so fields assigned earlier
			// in this method keep their new values: a missing log mode leaves protocol, keepalive
			// and logging fields already updated.
			if (!this.cbInternetProtocol.GetActiveIter(out var iterIP))
			{
				return false;
			}

			connection.Terminal.InternetProtocol = (InternetProtocol)this.internetProtocolStore.GetValue(iterIP, COMBOBOX_INDEX_VALUE);

			if (!this.cbInteractiveAuthentication.GetActiveIter(out var iterIA))
			{
				return false;
			}

			connection.Terminal.InteractiveAuthOnTerminal = (DefaultBoolean)this.interactiveAuthenticationStore.GetValue(iterIA, COMBOBOX_INDEX_VALUE);
			connection.Terminal.VerboseLevel = this.spinVerbose.ValueAsInt;
			connection.Terminal.CloseOnDisconnect = this.ckbCloseOnDisconnectOrError.Active;
			connection.Terminal.EnableTCPKeepalives = this.ckbEnableTCPKeepalives.Active;
			connection.Terminal.LocallyManagedTCPKeepalive = this.ckbSendKeepalivePings.Active;
			connection.Terminal.TCPKeepaliveInterval = this.spinKeepalivePings.ValueAsInt;
			connection.Terminal.AlwaysAcceptFingerprint = this.ckbAlwaysAcceptFingerprint.Active;
			connection.Terminal.TryAgent = this.ckbUseSshAuthenticationAgent.Active;
			connection.Terminal.AllowAgentForwarding = this.ckbAllowSshAuthenticationAgentForwarding.Active;
			connection.Terminal.EnableLogging = this.ckbEnableLogging.Active;
			connection.Terminal.LogPath = this.txtLogPath.Text;

			if (!this.cbLogMode.GetActiveIter(out var iterLM))
			{
				return false;
			}

			connection.Terminal.LogMode = (TerminalLogMode)this.logModeStore.GetValue(iterLM, COMBOBOX_INDEX_VALUE);

			if (!this.cbLogOverwriteMode.GetActiveIter(out var iterLOM))
			{
				return false;
			}

			connection.Terminal.LogOverwriteMode = (TerminalLogOverwriteMode)this.logOverwriteModeStore.GetValue(iterLOM, COMBOBOX_INDEX_VALUE);

			return true;
		}

		private void LoadSettings(Connection connection)
		{
			this.cbInternetProtocol.PopulateLocalized<InternetProtocol>(value => value == connection.Terminal.InternetProtocol);
			this.cbInteractiveAuthentication.PopulateLocalized<DefaultBoolean>(value => value == connection.Terminal.InteractiveAuthOnTerminal);
			this.spinVerbose.Value = connection.Terminal.VerboseLevel;
			this.ckbCloseOnDisconnectOrError.Active = connection.Terminal.CloseOnDisconnect;
			this.ckbEnableTCPKeepalives.Active = connection.Terminal.EnableTCPKeepalives;
			this.ckbSendKeepalivePings.Active = connection.Terminal.LocallyManagedTCPKeepalive;
			this.spinKeepalivePings.Value = connection.Terminal.TCPKeepaliveInterval;
			this.ckbAlwaysAcceptFingerprint.Active = connection.Terminal.AlwaysAcceptFingerprint;
			this.ckbUseSshAuthenticationAgent.Active = connection.Terminal.TryAgent;
			this.ckbAllowSshAuthenticationAgentForwarding.Active = connection.Terminal.AllowAgentForwarding;
			this.txtLogPath.Text = connection.Terminal.LogPath;
			this.cbLogMode.PopulateLocalized<TerminalLogMode>(value => value == connection.Terminal.LogMode);
			this.cbLogOverwriteMode.PopulateLocalized<TerminalLogOverwriteMode>(value => value == connection.Terminal.LogOverwriteMode);
			// Set after the log mode combo is filled, so OnEnableLoggingToggle, if it runs on this
			// change, reads a populated CurrentLogMode.
			this.ckbEnableLogging.Active = connection.Terminal.EnableLogging;
		}

		private void OnSendKeepalivePingsToggle(Object sender, EventArgs args)
		{
			this.spinKeepalivePings.Sensitive = this.ckbSendKeepalivePings.Active;
		}

		private void OnUseSshAuthenticationAgentToggle(Object sender, EventArgs args)
		{
			this.boxSshAuthenticationInfo.Visible = this.ckbUseSshAuthenticationAgent.Active;
		}

		private void OnEnableLoggingToggle(Object sender, EventArgs args)
		{
			this.txtLogPath.Sensitive = this.butLogPathBrowse.Sensitive = this.cbLogMode.Sensitive = this.ckbEnableLogging.Active;
			// Overwrite options need both logging on and the Overwrite mode; with logging off all
			// log widgets are disabled.
			this.cbLogOverwriteMode.Sensitive = this.ckbEnableLogging.Active && this.CurrentLogMode == TerminalLogMode.Overwrite;
		}

		private void OnLogModeChange(Object sender, EventArgs args)
		{
			// Unlike the logging toggle, this checks the mode alone, so choosing Overwrite enables
			// the overwrite combo regardless of the logging checkbox.
			this.cbLogOverwriteMode.Sensitive = this.CurrentLogMode == TerminalLogMode.Overwrite;
		}

		private void OnLogPathBrowse(Object sender, EventArgs args)
		{
			var fileExtensions = FilterConsts.LOG_FILTER;

			// Open mode accepts only an existing file. The dialog starts in the user profile
			// folder and filters by each LOG_FILTER extension as "*.ext"; it is destroyed whether
			// or not a file was picked.
			var dialog = new FileChooserDialog(String.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
			{
				Filter = new FileFilter()
			};

			dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

			Array.ForEach(fileExtensions, ext => dialog.Filter.AddPattern("*." + ext));

			if (dialog.Run() == (Int32)ResponseType.Accept)
			{
				this.txtLogPath.Text = dialog.Filename;
			}

			dialog.Destroy();
		}
	}
}
