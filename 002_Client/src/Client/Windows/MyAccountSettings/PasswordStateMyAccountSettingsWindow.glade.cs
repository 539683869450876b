using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    public partial class PasswordStateMyAccountSettingsWindow
    {
        private PasswordStateMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);

            foreach (CredentialMode mode in Enum.GetValues(typeof(CredentialMode)))
            {
                TreeIter iter = this.storeCredentialsMode.AppendValues(LocalizationManager.GetEnumText(mode), mode);

                if (mode == DataSourceManager.UserSettings.PasswordstateCredentialMode)
                {
                    this.cbCredentialsMode.SetActiveIter(iter);
                }
            }

            foreach (Connection credential in ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.Credential).OrderBy(c => c.Name))
            {
                this.storeCredential.AppendValues(credential.Name, credential);
            }

            this.txtUsername.Text = DataSourceManager.UserSettings.PasswordstateUsername ?? String.Empty;
            this.txtDomain.Text = DataSourceManager.UserSettings.PasswordstateDomain ?? String.Empty;
            this.txtPassword.Password = DataSourceManager.UserSettings.PasswordstatePassword ?? String.Empty;
            this.SelectedCredential = ConnectionManager.Connections.FirstOrDefault(c => c.ID.ToString() == DataSourceManager.UserSettings.PasswordstateCredentialID);

            this.SetControlStates();
        }

        private void SetControlStates()
        {
            CredentialMode mode = this.cbCredentialsMode.GetActiveIter(out TreeIter iter) ? (CredentialMode)this.storeCredentialsMode.GetValue(iter, COMBO_BOX_VALUE) : CredentialMode.CUSTOM;

            this.sgCustom.Widgets.ForEach(widget => widget.Sensitive = mode == CredentialMode.CUSTOM);
            this.sgLinked.Widgets.ForEach(widget => widget.Sensitive = mode == CredentialMode.LINKED);
        }

        private void OnCredentialsModeChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
