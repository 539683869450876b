/*
 * Edits how an SSH shell connection finds its private key: from a file, from pasted or loaded key
 * text, from a vault or repository credential, from a name search, or from the credentials
 * password. The constructor builds the widgets from a builder and fills them from the connection
 * through LoadSettings. The type combo drives which inputs are enabled, visible, or attached as
 * the vault or repository model. Save copies only the fields the selected type uses into the
 * target connection and blanks the rest. The privateKeyFileName field records which file the key
 * text came from, and the paste, clear and browse handlers keep it in step with the text box.
 */
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using System.IO;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
	public class SshShellConnectionSettingsPrivateKeyView : BaseSshShellConnectionSettingsView
	{
		/// <summary>
		/// Column of the list stores that holds the value behind each row; column 0 holds the
		/// display text, as the vault and repository rows are appended as (NameFull, connection).
		/// </summary>
		private const Int32 COMBOBOX_INDEX_VALUE = 1;

		private readonly PasswordEntry txtPassphrase;

#pragma warning disable CS0649, CS0169
		[Builder.Object] private readonly Entry txtFile;
		[Builder.Object] private readonly Button butPrivateKeyTypeBrowse;
		[Builder.Object] private readonly Button butFileBrowse;
		[Builder.Object] private readonly Frame frmPrivateKey;
		[Builder.Object] private readonly CheckButton ckbAlwaysAskPassphrase;
		[Builder.Object] private readonly TextView txtVwPrivateKey;
		[Builder.Object] private readonly Entry txtPrivateKeyName;
		[Builder.Object] private readonly ComboBox cbPrivateKeyType;
		[Builder.Object] private readonly ComboBox cbVaultRepository;

		[Builder.Object] private readonly ListStore privateKeyTypeStore;
		[Builder.Object] private readonly ListStore vaultStore;
		[Builder.Object] private readonly ListStore repositoryStore;

		[Builder.Object] private readonly SizeGroup sgPassphrase;
		[Builder.Object] private readonly SizeGroup sgPrivateKeyName;
		[Builder.Object] private readonly SizeGroup sgVault;
#pragma warning restore CS0649, CS0169

		private readonly Connection connection;

		public SshShellConnectionSettingsPrivateKeyView(Connection connection)
			: this(connection, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Source path of the text in txtVwPrivateKey: loaded from the connection, replaced by a
		/// browsed file path, and emptied on paste or clear. Save stores it as the file name only
		/// for PrivateKeyData.
		/// </summary>
		private String privateKeyFileName = String.Empty;

		/// <summary>
		/// Autoconnect must run first so the [Builder.Object] fields are filled before Translate
		/// and LoadSettings touch them. txtPassphrase must exist before LoadSettings, which writes
		/// its Password.
		/// </summary>
		private SshShellConnectionSettingsPrivateKeyView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);

			this.connection = connection;

			this.txtPassphrase = new PasswordEntry(builder.GetRawOwnedObject("txtPassphrase"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butShowPassphrase"))) { TouchConnection = this.connection };

			this.LoadSettings();
		}

		/// <summary>
		/// Reads the enum from column 1 of privateKeyTypeStore for the active row; with no active
		/// row it returns the enum's zero value.
		/// </summary>
		private PrivateKeyType CurrentPrivateKeyType
		{
			get
			{
				if (cbPrivateKeyType.GetActiveIter(out var iter))
				{
					return (PrivateKeyType)this.privateKeyTypeStore.GetValue(iter, COMBOBOX_INDEX_VALUE);
				}

				return default(PrivateKeyType);
			}
		}

		/// <summary>
		/// Reads from whichever model is attached at the moment (vaultStore, repositoryStore or
		/// none), so the result follows the current key type; it gives null when nothing is active,
		/// the model is null, or the cell holds no Connection.
		/// </summary>
		private Connection CurrentVaultOrRepository
		{
			get
			{
				if (cbVaultRepository.GetActiveIter(out var iter))
				{
					return cbVaultRepository.Model?.GetValue(iter, COMBOBOX_INDEX_VALUE) as Connection;
				}

				return null;
			}
		}

		public override Boolean Save(Connection connectionToSave)
		{
			// The passphrase starts blank so only PrivateKeyFile and PrivateKeyData with "always
			// ask" unchecked keep one.
			connectionToSave.Terminal.PrivateKeyPassPhrase = String.Empty;
			connectionToSave.Terminal.PrivateKeyType = this.CurrentPrivateKeyType;

			// Each branch writes the fields its type uses and blanks the others; for example,
			// PrivateKeySearch keeps only the search string from txtPrivateKeyName and clears the
			// connection ID, file name and data.
			switch (connectionToSave.Terminal.PrivateKeyType)
			{
				case PrivateKeyType.Undefined:
				case PrivateKeyType.UseCredentialsPassword:
				{
					connectionToSave.PrivateKeyConnectionID = String.Empty;
					connectionToSave.PrivateKeySearchString = String.Empty;
					connectionToSave.Terminal.PrivateKeyFileName = String.Empty;
					connectionToSave.Terminal.PrivateKeyData = String.Empty;
					break;
				}
				case PrivateKeyType.PrivateKeyFile:
				{
					connectionToSave.PrivateKeyConnectionID = String.Empty;
					connectionToSave.PrivateKeySearchString = String.Empty;
					connectionToSave.Terminal.PrivateKeyFileName = this.txtFile.Text;
					connectionToSave.Terminal.PrivateKeyData = String.Empty;

					if (!this.ckbAlwaysAskPassphrase.Active)
					{
						connectionToSave.Terminal.PrivateKeyPassPhrase = this.txtPassphrase.Password;
					}

					break;
				}
				case PrivateKeyType.PrivateKeyData:
				{
					connectionToSave.PrivateKeyConnectionID = String.Empty;
					connectionToSave.PrivateKeySearchString = String.Empty;
					connectionToSave.Terminal.PrivateKeyFileName = this.privateKeyFileName;
					connectionToSave.Terminal.PrivateKeyData = this.txtVwPrivateKey.Buffer.Text;

					if (!this.ckbAlwaysAskPassphrase.Active)
					{
						connectionToSave.Terminal.PrivateKeyPassPhrase = this.txtPassphrase.Password;
					}

					break;
				}
				case PrivateKeyType.RdmVault:
				case PrivateKeyType.RdmVaultData:
				{
					// An empty ID is stored when no vault or repository row is selected.
					connectionToSave.PrivateKeyConnectionID = this.CurrentVaultOrRepository?.ID.ToString() ?? String.Empty;
					connectionToSave.PrivateKeySearchString = String.Empty;
					connectionToSave.Terminal.PrivateKeyFileName = String.Empty;
					connectionToSave.Terminal.PrivateKeyData = String.Empty;
					break;
				}
				case PrivateKeyType.PrivateKeySearch:
				{
					connectionToSave.PrivateKeyConnectionID = String.Empty;
					connectionToSave.PrivateKeySearchString = this.txtPrivateKeyName.Text;
					connectionToSave.Terminal.PrivateKeyFileName = String.Empty;
					connectionToSave.Terminal.PrivateKeyData = String.Empty;
					break;
				}
			}

			// Detaches the toggle handler from the "always ask" checkbox before reporting success.
			this.ckbAlwaysAskPassphrase.Toggled -= this.OnAlwaysAskPassphraseToggle;

			return true;
		}

		private void LoadSettings()
		{
			// File name is copied both into the entry and into privateKeyFileName, so an untouched
			// PrivateKeyData entry saves back the same source path.
			this.txtFile.Text = this.privateKeyFileName = this.connection.Terminal.PrivateKeyFileName;
			this.txtVwPrivateKey.Buffer.Text = this.connection.Terminal.PrivateKeyData;

			cbPrivateKeyType.PopulateLocalized<PrivateKeyType>(value => value == this.connection.Terminal.PrivateKeyType, PrivateKeyManager.GetExludedKeyTypes(this.connection.IsPrivate));

			(PrivateConnectionManager.Engine?.CredentialsWithSubConnections ?? new Connection[0]).Where(CredentialTypeManager.SupportPrivateKey).ForEach(value =>
			{
				// Each credential row pairs its full name with the Connection object, which
				// CurrentVaultOrRepository later reads back from column 1.
				var guid = vaultStore.AppendValues(value.NameFull, value);

				if (this.connection.Terminal.PrivateKeyType == PrivateKeyType.RdmVault)
				{
					if (this.connection.PrivateKeyConnectionID == value.ID.ToString())
					{
						this.cbVaultRepository.SetActiveIter(guid);
					}
				}
			});

            EngineCurrencyManager.DataSourceEngine.CredentialsWithSubConnections.Where(CredentialTypeManager.SupportPrivateKey).ForEach(value =>
            {
                var guid = repositoryStore.AppendValues(value.NameFull, value);

                if (this.connection.Terminal.PrivateKeyType == PrivateKeyType.RdmVaultData)
                {
                    if (this.connection.PrivateKeyConnectionID == value.ID.ToString())
                    {
                        this.cbVaultRepository.SetActiveIter(guid);
                    }
                }
            });

            this.txtPassphrase.Password = this.connection.Terminal.PrivateKeyPassPhrase;

			// For PrivateKeyData the text box shows the PrivateKeyPreviouslySaved message rather
			// than the stored key; OnPrivateKeyView maps that message back to the stored data.
			switch (this.connection.Terminal.PrivateKeyType)
			{
				case PrivateKeyType.PrivateKeyFile:
				{
					this.txtFile.Text = this.connection.Terminal.PrivateKeyFileName;
					break;
				}
				case PrivateKeyType.PrivateKeyData:
				{
					this.txtVwPrivateKey.Buffer.Text = MsgResources.PrivateKeyPreviouslySaved;
					break;
				}
				case PrivateKeyType.PrivateKeySearch:
				{
					this.txtPrivateKeyName.Text = this.connection.PrivateKeySearchString;
					break;
				}
			}
		}

		private void OnPrivateKeyTypeChange(Object sender, EventArgs args)
		{
			var privateKeyType = this.CurrentPrivateKeyType;

			this.butPrivateKeyTypeBrowse.Visible = privateKeyType == PrivateKeyType.UseCredentialsPassword;
			this.cbVaultRepository.Sensitive = privateKeyType == PrivateKeyType.RdmVault || privateKeyType == PrivateKeyType.RdmVaultData;
			// Passphrase widgets are enabled only for file or data keys and only while "always
			// ask" is unchecked.
			this.sgPassphrase.Widgets.ForEach(widget => widget.Sensitive = (privateKeyType == PrivateKeyType.PrivateKeyFile || privateKeyType == PrivateKeyType.PrivateKeyData) && !this.ckbAlwaysAskPassphrase.Active);
			this.ckbAlwaysAskPassphrase.Sensitive = privateKeyType == PrivateKeyType.PrivateKeyFile || privateKeyType == PrivateKeyType.PrivateKeyData;
			this.txtFile.Sensitive = privateKeyType == PrivateKeyType.PrivateKeyFile;
			this.butFileBrowse.Sensitive = privateKeyType == PrivateKeyType.PrivateKeyFile;
			this.frmPrivateKey.Sensitive = privateKeyType == PrivateKeyType.PrivateKeyData;
			// The vault group and the key-name group are shown in turn: the name group only for
			// PrivateKeySearch, the vault group for every other type.
			this.sgVault.Widgets.ForEach(widget => widget.Visible = privateKeyType != PrivateKeyType.PrivateKeySearch);
			this.sgPrivateKeyName.Widgets.ForEach(widget => widget.Visible = privateKeyType == PrivateKeyType.PrivateKeySearch);

			// Swapping the model means the combo lists vault credentials for RdmVault, repository
			// credentials for RdmVaultData, and nothing otherwise.
			switch (privateKeyType)
			{
				case PrivateKeyType.RdmVault:
				{
					this.cbVaultRepository.Model = this.vaultStore;
					break;
				}
				case PrivateKeyType.RdmVaultData:
				{
					this.cbVaultRepository.Model = this.repositoryStore;
					break;
				}
				default:
				{
					this.cbVaultRepository.Model = null;
					break;
				}
			}
		}

		private void OnPrivateKeyTypeBrowse(Object sender, EventArgs args)
		{
			ActionManager.EditMyPersonalPrivateKey();
		}

		private void ShowPasswordGenerator(Object sender, EventArgs args)
		{
			// The passphrase is kept when the generator returns null or empty.
			var password = UIManager.ShowPasswordGenerator(true);

			if (!String.IsNullOrEmpty(password))
			{
				this.txtPassphrase.Password = password;
			}
		}

		private void OnAlwaysAskPassphraseToggle(Object sender, EventArgs args)
		{
			this.sgPassphrase.Widgets.ForEach(widget => widget.Sensitive = !this.ckbAlwaysAskPassphrase.Active);
		}

		private void OnFileBrowse(Object sender, EventArgs args)
		{
			var fileExtensions = new[] { "ppk" };

			// Only *.ppk files are offered; the chosen path goes to txtFile, and the dialog is
			// destroyed whether or not a file was accepted.
			var dialog = new FileChooserDialog(String.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
			{
				Filter = new FileFilter()
			};

			Array.ForEach(fileExtensions, ext => dialog.Filter.AddPattern("*." + ext));

			if (dialog.Run() == (Int32)ResponseType.Accept)
			{
				this.txtFile.Text = dialog.Filename;
			}

            dialog.Destroy();
		}

		private void OnPrivateKeyView(Object sender, EventArgs args)
		{
			// Nothing is shown for an empty text box.
			if (String.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text))
			{
				return;
			}

			var win = new ShowPrivateKeyWindow()
			{
				PrivateKeyData = this.txtVwPrivateKey.Buffer.Text == MsgResources.PrivateKeyPreviouslySaved ? this.connection.Terminal.PrivateKeyData : this.txtVwPrivateKey.Buffer.Text
			};

			win.Run();
            win.Destroy();
        }

		private void OnPrivateKeyPaste(Object sender, EventArgs args)
		{
			// Confirmation is asked only when the box already holds text. Clearing
			// privateKeyFileName afterward marks the text as no longer coming from a file.
			if (!String.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text))
			{
				var results = UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations);

				if (results != System.Windows.Forms.DialogResult.Yes)
				{
					return;
				}
			}

			this.txtVwPrivateKey.Buffer.Text = ClipboardManager.GetText();
			this.privateKeyFileName = String.Empty;
		}

		private void OnPrivateKeyClear(Object sender, EventArgs args)
		{
			if (!String.IsNullOrEmpty(this.txtVwPrivateKey.Buffer.Text))
			{
				var results = UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToDeletePrivateKeyInformations);

				if (results != System.Windows.Forms.DialogResult.Yes)
				{
					return;
				}
			}

			this.txtVwPrivateKey.Buffer.Clear();
			this.privateKeyFileName = String.Empty;
		}

		private void OnPrivateKeyGenerate(Object sender, EventArgs args)
		{
			var win = new SSHKeyGeneratorWindow(this.connection);

			try
			{
				// The key is copied only when the window returns Ok and reports a key was
				// generated; finally destroys the window on every path, including the early
				// returns.
				if ((ResponseType)win.Run() != ResponseType.Ok)
				{
					return;
				}

				if (!win.PrivateKeyGenerated)
				{
					return;
				}

				this.txtVwPrivateKey.Buffer.Text = win.PrivateKeyText;
			}
			finally
			{
				win.Destroy();
			}
		}

		private void OnPrivateKeyDataBrowse(Object sender, EventArgs args)
		{
			var fileExtensions = new[] { "ppk" };

			var dialog = new FileChooserDialog(String.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
			{
				Filter = new FileFilter()
			};

			Array.ForEach(fileExtensions, ext => dialog.Filter.AddPattern("*." + ext));

            try
            {
                if (dialog.Run() == (Int32)ResponseType.Accept)
                {
                    try
                    {
                        var privateKeyData = File.ReadAllText(dialog.File.Path);

                        // TrimEnd strips every trailing character found in the newline string, in
                        // any order: with "\n" as newline, "key\n\n" becomes "key". Text that does
                        // not end with the full newline string keeps its trailing characters.
                        if (privateKeyData.EndsWith(Environment.NewLine))
                        {
                            privateKeyData = privateKeyData.TrimEnd(Environment.NewLine.ToCharArray());
                        }

                        this.txtVwPrivateKey.Buffer.Text = privateKeyData;
                        // Recorded only after the read succeeds, so a failed read leaves both text
                        // and source path unchanged.
                        this.privateKeyFileName = dialog.File.Path;
                    }
                    catch (Exception e)
                    {
                        // Read failures are logged and reported to the user rather than raised;
                        // finally still destroys the dialog.
                        LogManager.LogSilentError(e, true);
                        UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + "\r\n" + e.Message);
                    }
                }
            }
            finally
            {
                dialog.Destroy();
            }
        }
	}
}
