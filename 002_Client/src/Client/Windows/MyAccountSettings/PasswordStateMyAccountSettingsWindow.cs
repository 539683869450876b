/*
 * Edits Passwordstate access settings in a modal dialog, where the credential mode chosen in a
 * combo decides which other inputs are kept. Custom mode stores the typed username, domain and
 * password. Linked mode stores the ID of a credential chosen in a second combo, either directly or
 * through the credential browser. Ok reads the mode from the combo's value column, writes all five
 * settings with unused ones blanked, and saves only if linked mode has a credential.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.MyAccountSettings
{
    public partial class PasswordStateMyAccountSettingsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes shared by both combo stores: the display name, then the backing value.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        [Builder.Object]
        private readonly ComboBox cbCredentialsMode;
        [Builder.Object]
        private readonly ListStore storeCredentialsMode;
        [Builder.Object]
        private readonly Entry txtUsername;
        [Builder.Object]
        private readonly Entry txtDomain;
        [Builder.Object]
        private readonly ComboBox cbCredential;
        [Builder.Object]
        private readonly ListStore storeCredential;
        [Builder.Object]
        private readonly SizeGroup sgCustom;
        [Builder.Object]
        private readonly SizeGroup sgLinked;
        private readonly PasswordEntry txtPassword;

        public
        PasswordStateMyAccountSettingsWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Gets or sets the Connection in the active row of the credential combo; null means no row
        /// is active.
        /// </summary>
        private 
        Connection SelectedCredential
        {
            get 
            {
                TreeIter iter;

                if (!cbCredential.GetActiveIter(out iter))
                    return null;

                return storeCredential.GetValue(iter, COMBO_BOX_VALUE) as Connection;
            }

            set
            {
                TreeIter iter;

                // The selection is cleared first, so a value that matches no row leaves nothing
                // active.
                cbCredential.Active = -1;

                if (!storeCredential.GetIterFirst(out iter))
                    return;

                do
                {
                    // Rows are compared with == against the value column, and the first match
                    // becomes active.
                    if (storeCredential.GetValue(iter, COMBO_BOX_VALUE) as Connection == value)
                    {
                        cbCredential.SetActiveIter(iter);
                        return;
                    }
                }
                while (storeCredential.IterNext(ref iter));
            }
        }

        private void
        OnBrowse(object sender, EventArgs args)
        {
            Connection credential = ActionManager.BrowseCredentials();

            if (credential is null)
                return;

            // The browsed credential becomes visible only if the store already has a row matching
            // it.
            SelectedCredential = credential;
        }

        private void
        OnClear(object sender, EventArgs args)
        {
            // Resets the mode to the first row of its store and empties the custom fields; the
            // selected credential is kept.
            cbCredentialsMode.Active = 0;
            txtUsername.Text = String.Empty;
            txtDomain.Text = String.Empty;
            txtPassword.Password = String.Empty;
        }

        private void
        OnOk(object sender, EventArgs args)
        {
            TreeIter credentialsModeIter;

            // Without an active mode nothing is written and the dialog stays open.
            if (!cbCredentialsMode.GetActiveIter(out credentialsModeIter))
                return;

            CredentialMode mode = (CredentialMode)storeCredentialsMode.GetValue(credentialsModeIter, COMBO_BOX_VALUE);

            DataSourceManager.UserSettings.PasswordstateCredentialMode = mode;
            DataSourceManager.UserSettings.PasswordstateUsername      = mode == CredentialMode.CUSTOM ? txtUsername.Text : String.Empty;
            DataSourceManager.UserSettings.PasswordstateDomain    = mode == CredentialMode.CUSTOM ? txtDomain.Text : String.Empty;
            DataSourceManager.UserSettings.PasswordstatePassword      = mode == CredentialMode.CUSTOM ? txtPassword.Password : String.Empty;
            // For example, linked mode with no active credential yields an empty ID, which the
            // check below rejects.
            DataSourceManager.UserSettings.PasswordstateCredentialID = DataSourceManager.UserSettings.PasswordstateCredentialMode == CredentialMode.LINKED ? SelectedCredential?.ID.ToString() ?? String.Empty : String.Empty;

            // The settings object already holds the new values here; returning only skips the save
            // and keeps the dialog open.
            if (mode == CredentialMode.LINKED && String.IsNullOrWhiteSpace(DataSourceManager.UserSettings.PasswordstateCredentialID))
            {
                UIManager.ShowWarningMessage(MsgResources.CredentialIsRequired);
                return;
            }

            DataSourceManager.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
