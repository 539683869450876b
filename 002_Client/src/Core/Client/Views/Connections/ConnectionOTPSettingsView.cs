/*
 * Loads a connection's OTP settings into GTK widgets taken from a builder and writes them back
 * when Save is called. The constructor binds the builder widgets, then LoadSettings fills the
 * combo stores and selects the connection's current values. Save reads the selected rows back and
 * blanks any value that belongs to a source mode other than the selected one. The browse and
 * recovery-code handlers only change widget state or the local recoveryCodeItems array, so nothing
 * reaches the connection until Save runs. The combine-mode handler computes its inherited-mode
 * preview on a cloned connection, so the edited connection stays untouched.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;

using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections
{
	public class ConnectionOTPSettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Column indexes in the combo stores: column 0 holds the display text and column 1 the
		/// value. For example, the OTP entry stores append (conn.NameFull, conn).
		/// </summary>
		private const int COMBOBOX_NAME = 0;
		private const int COMBOBOX_VALUE = 1;

		[Builder.Object]
		private readonly ComboBox cbSource;
		[Builder.Object]
		private readonly ListStore storeSource;
		[Builder.Object]
		private readonly Label lblSourceInherited;
		[Builder.Object]
		private readonly SizeGroup sgCustom;
		[Builder.Object]
		private readonly Entry txtAccount;
		[Builder.Object]
		private readonly Entry txtApplication;
		[Builder.Object]
		private readonly SpinButton sbTimeStep;
		[Builder.Object]
		private readonly ComboBox cbCodeSize;
		[Builder.Object]
		private readonly ListStore storeCodeSize;
		[Builder.Object]
		private readonly ComboBox cbHashAlgorithm;
		[Builder.Object]
		private readonly ListStore storeHashAlgorithm;
		[Builder.Object]
		private readonly ComboBox cbOTPConnection;
		[Builder.Object]
		private readonly ListStore storeOTPConnection;
		[Builder.Object]
		private readonly Button butBrowseOTP;
		[Builder.Object]
		private readonly ComboBox cbOTPPrivateConnection;
		[Builder.Object]
		private readonly ListStore storeOTPPrivateConnection;
		[Builder.Object]
		private readonly Button butBrowsePrivateOTP;
		[Builder.Object]
		private readonly Entry txtPrivateVaultSearch;
		/// <summary>
		/// Has no Builder.Object attribute because the constructor builds it by wrapping two raw
		/// builder widgets, the key entry and its visibility button.
		/// </summary>
		private readonly PasswordEntry txtKey;
		[Builder.Object]
		private readonly Label lblCombineMode;
		[Builder.Object]
		private readonly ComboBox cbCombineMode;
		[Builder.Object]
		private readonly ListStore storeCombineMode;
		[Builder.Object]
		private readonly Image imgCombineModeInfo;
		[Builder.Object]
		private readonly Label lblUsageInherited;

		private readonly Connection connection;

		/// <summary>
		/// Working copy of the recovery codes, replaced by the recovery codes dialog. It is written
		/// to MetaInformation only in Save, and only under CustomCredentials.
		/// </summary>
		private RecoveryCodeItem[] recoveryCodeItems;

		/// <summary>
		/// Used only to compute the inherited combine mode shown in lblUsageInherited, so changing
		/// the combo does not alter the connection being edited.
		/// </summary>
		private Connection clonedConnection;

		/// <summary>
		/// True when the connection has no CreatedBy value; passed to OtpHelper when it works out
		/// the inherited combine mode.
		/// </summary>
		private bool isNewEntry;

		public ConnectionOTPSettingsView ( Connection connection ) : this ( connection, BuilderHelper.CreateBuilder ( ) )
		{

		}

		private ConnectionOTPSettingsView ( Connection connection, Builder builder ) : base ( builder.GetRawOwnedObject ( "MainWidget" ) )
		{
			// Autoconnect must run first so the Builder.Object fields are filled before Translate,
			// the tooltip and LoadSettings use them.
			builder.Autoconnect ( this );
			this.Translate ( );

			this.connection = connection;

			//Create password entry with visibility button
			txtKey = new PasswordEntry ( builder.GetRawOwnedObject ( "txtKey" ), new PasswordVisibilityButton ( builder.GetRawOwnedObject ( "butKeyVisibility" ) ) );
			this.imgCombineModeInfo.TooltipText = string.Format(MsgResources.IfXIsSelectedOTPWillBeUsedInSessionSpecificManner, LocalizationManager.GetEnumText(OTPCombineMode.ISC));

			this.LoadSettings ( );
		}

		/// <summary>
		/// Falls back to Inherit when no source row is selected.
		/// </summary>
		private CredentialSourceMode CurrentSourceMode
		{
			get
			{
				if ( this.cbSource.GetActiveIter ( out var treeIter ) )
				{
					return (CredentialSourceMode)this.storeSource.GetValue ( treeIter, COMBOBOX_VALUE );
				}

				return CredentialSourceMode.Inherit;
			}
		}

		/// <summary>
		/// Falls back to AsPreviouslyConfigured when no combine-mode row is selected.
		/// </summary>
		private OTPCombineMode CurrentCombineMode
		{
			get
			{
				if ( this.cbCombineMode.GetActiveIter ( out var treeIter ) )
				{
					return (OTPCombineMode)this.storeCombineMode.GetValue ( treeIter, COMBOBOX_VALUE );
				}

				return OTPCombineMode.AsPreviouslyConfigured;
			}
		}

		/// <summary>
		/// The getter returns an empty string when nothing is selected or the row holds no
		/// Connection. The setter selects the first row whose connection ID string equals the value
		/// and returns true to stop Foreach. When no row matches, the current selection is left as
		/// it was.
		/// </summary>
		private string OTPConnectionID
		{
			get
			{
				if ( this.cbOTPConnection.GetActiveIter ( out var treeIter ) && storeOTPConnection.GetValue ( treeIter, COMBOBOX_VALUE ) is Connection connection )
				{
					return connection.ID.ToString ( );
				}
				return string.Empty;
			}
			set
			{
				storeOTPConnection.Foreach ( ( model, path, iter ) =>
				{
					if ( !( model.GetValue ( iter, COMBOBOX_VALUE ) is Connection connection ) )
					{
						return false;
					}

					if ( connection.ID.ToString ( ) != value )
					{
						return false;
					}

					this.cbOTPConnection.SetActiveIter ( iter );
					return true;
				} );
			}
		}

		/// <summary>
		/// Same lookup as OTPConnectionID, but against the private vault entries store.
		/// </summary>
		private string OTPPrivateConnectionID
		{
			get
			{
			 	if ( cbOTPPrivateConnection.GetActiveIter ( out var treeIter ) && storeOTPPrivateConnection.GetValue ( treeIter, COMBOBOX_VALUE ) is Connection connection )
				{
					return connection.ID.ToString ( );
				}
				return string.Empty;
			}
			set
			{
				storeOTPPrivateConnection.Foreach ( (	model, path, iter ) =>
				{
					if ( !( model.GetValue ( iter, COMBOBOX_VALUE ) is Connection connection ) )
					{
						return false;
					}

					if ( connection.ID.ToString ( ) != value )
					{
						return false;
					}

					this.cbOTPPrivateConnection.SetActiveIter ( iter );
					return true;
				} );
			}
		}

		public override bool Save ( )
		{
			// When any of the four combos has no active row, Save returns false before writing any
			// field, so the connection is never left half updated.
			if ( !( this.cbSource.GetActiveIter ( out var treeIterSource ) && this.cbCodeSize.GetActiveIter ( out var treeIterCodeSize ) && this.cbHashAlgorithm.GetActiveIter ( out var treeIterHashAlgorithm ) && this.cbCombineMode.GetActiveIter(out var treeIterCombineMode) ) )
			{
				return false;
			}

			this.connection.OTP.SourceMode = (CredentialSourceMode)this.storeSource.GetValue ( treeIterSource, COMBOBOX_VALUE );
			// Values that only make sense for custom credentials are reset under every other mode.
			// For example, switching to Inherit saves an empty key, account and application name,
			// null recovery codes, code size D6 and SHA1, while TimeStep is always kept.
			this.connection.OTP.Key = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? this.txtKey.Password : string.Empty;
			this.connection.OTP.QRCodeAccountName = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? this.txtAccount.Text : string.Empty;
			this.connection.MetaInformation.OTPRecoveryCodes = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? recoveryCodeItems : null;
			this.connection.OTP.QRCodeApplicationName = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? this.txtApplication.Text : string.Empty;
			this.connection.OTP.TimeStep = this.sbTimeStep.ValueAsInt;
			this.connection.OTP.CodeSize = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? (OTPCodeSize)this.storeCodeSize.GetValue ( treeIterCodeSize, COMBOBOX_VALUE ) : OTPCodeSize.D6;
			this.connection.OTP.HashAlgorithm = this.connection.OTP.SourceMode == CredentialSourceMode.CustomCredentials ? (OTPHashAlgorithm)this.storeHashAlgorithm.GetValue ( treeIterHashAlgorithm, COMBOBOX_VALUE ) : OTPHashAlgorithm.SHA1;

			// Only the two repository modes keep a linked entry ID, each read from its own combo.
			// Every other mode clears it.
			if ( this.connection.OTP.SourceMode == CredentialSourceMode.SharedCredentialRepository )
			{
				connection.OTP.ConnectionID = OTPConnectionID;
			}
			else if ( connection.OTP.SourceMode == CredentialSourceMode.PrivateVaultCredentialRepository )
			{
				this.connection.OTP.ConnectionID = OTPPrivateConnectionID;
			}
			else
			{
				this.connection.OTP.ConnectionID = string.Empty;
			}
			
			this.connection.OTP.PrivateVaultSearchString = this.connection.OTP.SourceMode == CredentialSourceMode.PrivateVaultSearch ? this.txtPrivateVaultSearch.Text : string.Empty;
			// Inherit always stores AsPreviouslyConfigured, whatever the combine-mode combo shows.
			this.connection.OTP.CombineMode = this.CurrentSourceMode == CredentialSourceMode.Inherit ? OTPCombineMode.AsPreviouslyConfigured : this.CurrentCombineMode;
			return true;
		}

		private void LoadSettings ( )
		{
			// The clone feeds the combine-mode preview in OnCombineModeChange.
			this.clonedConnection = this.connection.Clone(true, false);
			this.isNewEntry = string.IsNullOrEmpty ( connection.CreatedBy );

			// Source options are built in a fixed order. QuickConnect connections get no
			// FromDataSourceContext option. The shared repository is offered unless the private
			// vault is supported and current and the data source disallows repositories there. One
			// private vault option is added when supported: the repository mode if the vault is
			// current, otherwise the search mode.
			List<CredentialSourceMode> lSource = new List<CredentialSourceMode> { CredentialSourceMode.Inherit };
			if ( connection.ConnectionType != ConnectionType.QuickConnect )
			{
				lSource.Add ( CredentialSourceMode.FromDataSourceContext );
			}
			lSource.Add ( CredentialSourceMode.CustomCredentials );
			lSource.Add ( CredentialSourceMode.ExistingSessionCredentials );

			var isPVSupported = PrivateConnectionManager.IsSupported ( );

			if ( !isPVSupported || !PrivateConnectionManager.IsCurrent || ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault )
			{
				lSource.Add ( CredentialSourceMode.SharedCredentialRepository );
			}
			
			if ( isPVSupported )
			{
				lSource.Add ( PrivateConnectionManager.IsCurrent ? CredentialSourceMode.PrivateVaultCredentialRepository :  CredentialSourceMode.PrivateVaultSearch);
			}

			var dicLocalization = new Dictionary<CredentialSourceMode, string> { { CredentialSourceMode.ExistingSessionCredentials, UIResources.lblCurrentSessionCredentials } };
			EnumHelper.PopulateLocalizedFromList ( this.cbSource, lSource.ToArray ( ), value => value == this.connection.OTP.SourceMode, null, dicLocalization );

			EnumHelper.PopulateLocalized ( this.cbCombineMode, value => value == this.connection.OTP.CombineMode, this.connection.ConnectionType == ConnectionType.QuickConnect ? new[] { OTPCombineMode.JIT } : null);

			// Both entry stores must be filled before the ID setters below run, because those
			// setters search the stores. In the other order, no row would be selected.
			UIHelper.GetAvailableOTPEntries( EngineCurrencyManager.DataSourceEngine).ForEach( conn =>
			{
				this.storeOTPConnection.AppendValues( conn.NameFull, conn );
			} );

			UIHelper.GetAvailableOTPEntries( EngineCurrencyManager.PrivateVaultEngine).ForEach( conn =>
			{
				this.storeOTPPrivateConnection.AppendValues( conn.NameFull, conn );
			} );

			// Only the repository modes have an entry combo to restore. Other modes leave both
			// combos unselected.
			switch ( this.connection.OTP.SourceMode )
			{
				case CredentialSourceMode.SharedCredentialRepository:
					this.OTPConnectionID = this.connection.OTP.ConnectionID;
					break;

				case CredentialSourceMode.PrivateVaultCredentialRepository:
					this.OTPPrivateConnectionID = this.connection.OTP.ConnectionID;
					break;
			}

			this.txtKey.Password = this.connection.OTP.Key;
			this.txtAccount.Text = this.connection.OTP.QRCodeAccountName;
			this.recoveryCodeItems = this.connection.MetaInformation.OTPRecoveryCodes;
			this.txtApplication.Text = this.connection.OTP.QRCodeApplicationName;
			this.sbTimeStep.Value = this.connection.OTP.TimeStep;
			this.txtPrivateVaultSearch.Text = this.connection.OTP.PrivateVaultSearchString;
			// Code size and hash algorithm are populated whatever the source mode, so the combos
			// have a selection for Save's active-row check.
			EnumHelper.PopulateLocalized<OTPCodeSize> ( this.cbCodeSize, value => value == this.connection.OTP.CodeSize );
			EnumHelper.PopulateLocalized<OTPHashAlgorithm> ( this.cbHashAlgorithm, value => value == this.connection.OTP.HashAlgorithm );
		}

		private void OnBrowseOTP(object sender, EventArgs args)
		{
			// A null result means the browse was cancelled, and the selection stays as it was. A
			// picked entry is selected only if it is among the rows loaded into the store.
			var connection = ActionManager.BrowseCredentials( EngineCurrencyManager.DataSourceEngine.OTPCredentials);
			if( connection == null)
			{
				return;
			}

			this.OTPConnectionID = connection.ID.ToString();
		}

		private void OnBrowseOTPPrivate(object sender, EventArgs args)
		{
			// Browses the private vault engine's OTP credentials, which fill the private combo.
			var connection = ActionManager.BrowseCredentials( PrivateConnectionManager.Engine.OTPCredentials);
			if( connection == null)
			{
				return;
			}

			this.OTPPrivateConnectionID = connection.ID.ToString();
		}

		private void OnRecoveryCodes(object sender, EventArgs args)
		{
			// The array is replaced only when the dialog returns Ok. The finally block destroys
			// the window on every path, including the early return.
			var window = new RecoveryCodesWindow(this.recoveryCodeItems);
			try
			{
				if (window.Run() != (int)ResponseType.Ok)
				{
					return;
				}

				this.recoveryCodeItems = window.OTPRecoveryCodes;
			}
			finally
			{
				window.Destroy();
			}
		}

		private void OnCombineModeChange(object sender, EventArgs args)
		{
			var sourceMode = this.CurrentSourceMode;
			var mode = this.CurrentCombineMode;
			// lblUsageInherited appears only while the combine-mode label is visible and JIT is
			// selected.
			this.lblSourceInherited.Visible = sourceMode == CredentialSourceMode.FromDataSourceContext;
			this.lblUsageInherited.Visible = this.lblCombineMode.Visible && mode == OTPCombineMode.JIT;

			// The selected mode is applied to the clone, then OtpHelper resolves the mode that
			// applies through inheritance, and its localized name is shown.
			this.clonedConnection.OTP.CombineMode = this.CurrentCombineMode;
			this.lblUsageInherited.Text = LocalizationManager.GetEnumText(OtpHelper.GetInheritedOTPCombineMode(this.clonedConnection, this.isNewEntry));
		}
	}
}
