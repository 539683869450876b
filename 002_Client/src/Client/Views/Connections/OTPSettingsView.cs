/*
 * Edits one-time-password settings: the secret key, account and application names, and where the
 * OTP credential comes from, plus recovery codes and advanced values held in plain properties. A
 * source-mode combo chooses between modes such as a local vault, a private vault or a typed search
 * string. RefreshSourceModeCombo decides which modes are offered from IsPrivate and private-vault
 * support. RefreshCredentialCombo then fills the credential combo from the vault matching the
 * selected mode. Both combos keep the shown text in column 0 and the value (enum or Connection) in
 * column 1, and callers exchange everything through the public properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.DataEntries;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public partial class OTPSettingsView : Box
    {
        /// <summary>
        /// Model column holding each row's value; column 0 holds the text shown.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [UI] readonly Entry txtQRCodeAccount = null;
        [UI] readonly Entry txtQRCodeApplication = null;
        [UI] readonly Entry txtOTPPrivateVaultSearch = null;
        [UI] readonly ComboBox cbOTPSourceMode = null;
        [UI] readonly ComboBox cbCredential = null;

        [UI] readonly SizeGroup sgDefault = null;
        [UI] readonly SizeGroup sgSource = null;
        [UI] readonly SizeGroup sgOTPPrivateVaultSearch = null;
        [UI] readonly SizeGroup sgCredentialRepository = null;

        private readonly PasswordEntry txtKey;

        private readonly Connection credentialsConnection;

        private bool allowSelectCredential;
        private bool isPrivate;

        public OTPSettingsView(Connection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder())
        {
        }

        private OTPSettingsView(Connection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Stored before txtKey is created, since the password entry takes it as
            // TouchConnection.
            this.credentialsConnection = credentialsConnection;

            var hideNswButton = new PasswordVisibilityButton(builder.GetRawOwnedObject("butHidePassword"));

            this.txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), builder.GetObject("butHidePassword") as Button)
            {
                TouchConnection = this.credentialsConnection
            };

            // Source modes are filled before credentials because RefreshCredentialCombo reads the
            // selected mode to choose which vault to list.
            this.RefreshSourceModeCombo();
            this.RefreshCredentialCombo();
            this.SetControlStates();
        }

        public bool AllowSelectCredential
        {
            get => this.allowSelectCredential;
            set
            {
                this.allowSelectCredential = value;
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Changing it repopulates the source modes, since privacy decides which modes are hidden.
        /// </summary>
        public bool IsPrivate
        {
            get=> this.isPrivate;
            set
            {
                this.isPrivate = value;
                this.RefreshSourceModeCombo();
            }
        }

        public string OTPAccount
        {
            get => this.txtQRCodeAccount.Text;
            set => this.txtQRCodeAccount.Text = value;
        }

        public string OTPApplication
        {
            get => this.txtQRCodeApplication.Text;
            set => this.txtQRCodeApplication.Text = value;
        }
        
        public OTPCodeSize OTPCodeSize { get; set; }

        /// <summary>
        /// The getter returns the selected credential's ID only in LocalVault or PrivateVault mode
        /// with a row selected. Any other case gives an empty string.
        /// </summary>
        public string OTPCredentialId
        {
            get
            {
                var mode = this.CurrentOTPCredentialSourceMode;
                var item = this.CurrentCrendential;

                if (((mode == OTPCredentialSourceMode.LocalVault) || (mode == OTPCredentialSourceMode.PrivateVault)) && (item != null))
                {
                    return item.ID.ToString();
                }

                return string.Empty;
            }
            set
            {
                // The selection is cleared first, so an empty ID or one that finds no connection
                // leaves no credential selected.
                cbCredential.Active = -1;

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                var item = EngineCurrencyManager.DataSourceEngine.FindConnection(value);

                if (item == null)
                {
                    return;
                }

                // The found credential's IsPrivate flag picks PrivateVault or LocalVault. The mode
                // is set before the credential is selected, because the credential list is built
                // per mode.
                if (item.IsPrivate)
                {
                    this.CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.PrivateVault;
                }
                else
                {
                    this.CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.LocalVault;
                }

                this.CurrentCrendential = item;
            }

        }

        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        public string OTPKey
        {
            get => this.txtKey.Password;
            set => this.txtKey.Password = value;
        }

        /// <summary>
        /// Holds text only in LocalEntryText mode: the getter returns empty in any other mode.
        /// Setting non-blank text switches the combo to that mode, while blank text leaves the mode
        /// alone but still replaces the entry text.
        /// </summary>
        public string OTPPrivateVaultSearchString
        {
            get
            {
                if (CurrentOTPCredentialSourceMode != OTPCredentialSourceMode.LocalEntryText)
                {
                    return string.Empty;
                }

                return this.txtOTPPrivateVaultSearch.Text;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.LocalEntryText;
                }

                this.txtOTPPrivateVaultSearch.Text = value;
            }
        }

        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

        public int OTPTimeStep { get; set; }

        /// <summary>
        /// Reads the value column of the active row, or gives None when no row is active.
        /// </summary>
        private OTPCredentialSourceMode CurrentOTPCredentialSourceMode
        {
            get
            {
                if (cbOTPSourceMode.GetActiveIter(out TreeIter iter))
                {
                    return (OTPCredentialSourceMode)cbOTPSourceMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return OTPCredentialSourceMode.None;
            }
            // In TreeModel.Foreach, returning false moves to the next row and returning true stops
            // the walk. Here it stops on the matching row after selecting it, and also on any row
            // whose value is not an OTPCredentialSourceMode.
            set => cbOTPSourceMode.Model.Foreach((model, path, iter) => {
                if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is OTPCredentialSourceMode valueEnum)
                {
                    if (valueEnum != value)
                    {
                        return false;
                    }

                    cbOTPSourceMode.SetActiveIter(iter);

                    return true;
                }

                return true;
            });
        }

        private Connection CurrentCrendential
        {
            get
            {
                if (this.cbCredential.GetActiveIter(out TreeIter iter))
                {
                    return this.cbCredential.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                }

                return null;
            }
            // Same walk as the mode setter: a non-Connection row ends it, non-matching rows are
            // skipped, and the matching row is selected before stopping.
            set => this.cbCredential.Model.Foreach((model, path, iter) => {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Connection con))
                {
                    return true;
                }

                if (con != value)
                {
                    return false;
                }

                this.cbCredential.SetActiveIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Only the two vault modes rebuild the list, each keeping the credential entries for which
        /// OtpHelper.UsesOTP(x, true) holds. In any other mode the combo keeps its current rows.
        /// </summary>
        private void RefreshCredentialCombo()
        {
            var mode = this.CurrentOTPCredentialSourceMode;
            Connection[] credentials = null;

            if (mode == OTPCredentialSourceMode.LocalVault)
            {
                credentials = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries.Where(x => OtpHelper.UsesOTP(x, true)).ToArray();
            }

            if(mode == OTPCredentialSourceMode.PrivateVault)
            {
                credentials = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries.Where(x => OtpHelper.UsesOTP(x, true)).ToArray();
            }

            if (credentials != null)
            {
                // Rows can only be replaced in a ListStore model; with any other model the combo
                // is left untouched.
                if (!(this.cbCredential.Model is ListStore store))
                {
                    return;
                }

                store.Clear();

                foreach (var item in credentials)
                {
                    store.AppendValues(item.NameFull, item);
                }
            }
        }

        /// <summary>
        /// Example: with private vaults supported and IsPrivate false, only PrivateVault is hidden.
        /// With IsPrivate true, LocalEntryText is hidden, and LocalVault is hidden too unless the
        /// data-source settings allow credential repositories in the private vault. Without
        /// private-vault support, LocalEntryText and PrivateVault are both hidden.
        /// </summary>
        private void RefreshSourceModeCombo()
        {
            var hiddenModes = new List<OTPCredentialSourceMode>();

            if (!PrivateConnectionManager.IsSupported())
            {
                hiddenModes.Add(OTPCredentialSourceMode.LocalEntryText);
                hiddenModes.Add(OTPCredentialSourceMode.PrivateVault);
            }
            else
            {
                if (this.IsPrivate)
                {
                    hiddenModes.Add(OTPCredentialSourceMode.LocalEntryText);

                    if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                    {
                        hiddenModes.Add(OTPCredentialSourceMode.LocalVault);
                    }
                }
                else
                {
                    hiddenModes.Add(OTPCredentialSourceMode.PrivateVault);
                }
            }

            (cbOTPSourceMode.Model as ListStore)?.Clear();

            // Existing rows were removed above, so the combo holds only this pass's modes. The
            // predicate marks None as the row to select, and the hidden modes are left out.
            cbOTPSourceMode.PopulateLocalized<OTPCredentialSourceMode>(value => (value == OTPCredentialSourceMode.None), hiddenModes.ToArray());
        }

        /// <summary>
        /// A mode change re-evaluates control states and reloads the credential list for the new
        /// vault.
        /// </summary>
        private void OnOTPCredentialChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            this.RefreshCredentialCombo();
        }

        /// <summary>
        /// Recovery codes change only when the window returns Ok; the window is destroyed either
        /// way.
        /// </summary>
        private void OnRecoveryCodes(object sender, EventArgs args)
        {
            var frm = new RecoveryCodesWindow(this.OTPRecoveryCodes);

            if (frm.Run() == (int)ResponseType.Ok)
            {
                this.OTPRecoveryCodes = frm.OTPRecoveryCodes;
            }

            frm.Destroy();
        }

        /// <summary>
        /// The three advanced values are copied into the window and copied back only on Ok, so
        /// cancelling keeps them.
        /// </summary>
        private void OnAdvanced(object sender, EventArgs args)
        {
            var frm = new AdvancedOTPSettingsWindow();
            frm.OTPTimeStep = this.OTPTimeStep;
            frm.OTPCodeSize = this.OTPCodeSize;
            frm.OTPHashAlgorithm = this.OTPHashAlgorithm;

            if (frm.Run() == (int)ResponseType.Ok)
            {
                this.OTPTimeStep = frm.OTPTimeStep;
                this.OTPCodeSize = frm.OTPCodeSize;
                this.OTPHashAlgorithm = frm.OTPHashAlgorithm;
            }

            frm.Destroy();
        }

        private void OnBrowseOTP(object sender, EventArgs args)
        {
            // Candidates are the data source's credential entries that use OTP. A null result
            // keeps the current selection.
            var connection = ActionManager.BrowseCredentials(EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credential).Where(c => OtpHelper.UsesOTP(c, true)).ToArray());

            if (connection != null)
            {
                this.CurrentCrendential = connection;
            }
        }
    }
}
