/*
 * Edits the TeamViewer part of a Connection in a GTK form loaded from a Builder layout. The
 * private constructor binds the marked widgets, wraps the password entry with its show button and
 * strength meter, then fills every widget from the connection. Save copies the widgets back into
 * connection.TeamViewer. OptionChanged enables or disables widgets when an option changes, and
 * Save reads that enabled state: a disabled ID is stored as empty and a disabled prompt box as
 * false.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Builder = Gtk.Builder;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings
{
	[EditorForTypeDescriptor(typeof(TeamViewerConnectionTypeDescriptor))]
	public class TeamViewerConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
	{
		[Builder.Object]
		private readonly Entry txtId;

		[Builder.Object]
		private readonly CheckButton chkAlwaysAskPassword;

		[Builder.Object]
		private readonly ComboBox cbConnectionType;

		[Builder.Object]
		private readonly SpinButton sbWaitTime;

		[Builder.Object]
		private readonly Button butShowPassword;

		[Builder.Object]
		private readonly Button butPasswordGen;

		private readonly PasswordEntry txtPassword;

		private readonly Connection connection;

		public TeamViewerConnectionSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
		{
		}

		private TeamViewerConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			// Autoconnect fills the Builder.Object fields and hooks the event handlers, so it must
			// run before anything here touches those fields.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.connection = connection;

			new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassword"));

			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butShowPassword") as Button)
			{
				TouchConnection = this.connection
			};

			new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);

			// Runs last because it writes into txtPassword, which exists only after the wrapper
			// above is built.
			LoadSettings(connection);
		}

		private bool UseHostRepository { get; set; }

		public void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case "CredentialConnectionID":
					if (option is CredentialSourceMode mode)
					{
						// Only direct credential entry keeps the password widgets editable. Any
						// other mode greys them out.
						var enable = mode == CredentialSourceMode.CredentialEntry;
						txtPassword.Sensitive = enable;
						butPasswordGen.Sensitive = enable;
						butShowPassword.Sensitive = enable;
						chkAlwaysAskPassword.Sensitive = enable;
					}
					break;

				case "UseHostRepository":
					if (option is bool b)
					{
						UseHostRepository = b;
						// A greyed ID box makes Save store an empty ID, so a shared host
						// repository replaces the per-connection ID.
						txtId.Sensitive = !b;
					}
					break;
			}
		}

		public override bool Save()
		{
			connection.TeamViewer.ID = txtId.Sensitive ? txtId.Text : string.Empty;
			// True only when the box is both enabled and ticked, so a ticked box greyed out by the
			// credential mode saves false.
			connection.TeamViewer.PromptForPassword = chkAlwaysAskPassword.Sensitive && chkAlwaysAskPassword.Active;

			// This test uses Active alone, so a ticked box clears the stored password even when
			// the box is greyed out.
			if (chkAlwaysAskPassword.Active)
			{
				connection.TeamViewer.Password = string.Empty;
			}
			else
			{
				connection.TeamViewer.Password = txtPassword.Password;
			}

			// If no row is active, the stored ConnectionType stays as it was. Column 1 of the
			// model holds the enum value.
			if (cbConnectionType.GetActiveIter(out var iter))
			{
				connection.TeamViewer.ConnectionType = (TeamViewerConnectionType)cbConnectionType.Model.GetValue(iter, 1);
			}

			connection.TeamViewer.WaitTime = sbWaitTime.ValueAsInt;
			return true;
		}

		private void LoadSettings(Connection connection)
		{
			EnumHelper.PopulateLocalized<TeamViewerConnectionType>(cbConnectionType, value => value == connection.TeamViewer.ConnectionType);

			sbWaitTime.Value = connection.TeamViewer.WaitTime;

			txtId.Text = this.connection.TeamViewer.ID;
			txtPassword.Password = this.connection.TeamViewer.Password;
			chkAlwaysAskPassword.Active = connection.TeamViewer.PromptForPassword;
		}

		private void ShowPasswordGenerator(object sender, EventArgs args)
		{
			string pass = UIManager.ShowPasswordGenerator();
			// A null or empty result from the generator keeps the current password.
			txtPassword.Password = !string.IsNullOrEmpty(pass) ? pass : txtPassword.Password;
		}

		private void OnAlwaysAskPassword(object sender, EventArgs args)
		{
			// Ticking the box greys out typing, showing and generating a password, and unticking
			// enables them again. The credential mode is not consulted here.
			txtPassword.Sensitive = butShowPassword.Sensitive = butPasswordGen.Sensitive = !chkAlwaysAskPassword.Active;
		}
	}
}
