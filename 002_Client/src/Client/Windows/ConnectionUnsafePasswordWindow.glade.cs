/*
 * Manages the data source's connection unsafe password. The dialog starts in view mode with the
 * current value loaded and the entry disabled. Edit clears the entry and switches to edit mode,
 * and Cancel returns to view mode. Apply asks a yes/no confirmation, then stores the new password
 * in the current data source settings, re-saves every cached connection with them and refreshes
 * the main view. A separate button shows a decryption routine as text.
 */
using Client.Helpers;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Windows
{
    public partial class ConnectionUnsafePasswordWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Button butEdit;

        [Gtk.Builder.Object]
        readonly Gtk.Button butApply;

        [Gtk.Builder.Object]
        readonly Gtk.Button butCancel;

        [Gtk.Builder.Object]
        readonly Gtk.Button butViewDecryptionCode;

        /// <summary>
        /// This field is not builder-bound; the constructor wraps the txtPassword widget after
        /// Autoconnect.
        /// </summary>
        readonly PasswordEntry txtPassword;

        public ConnectionUnsafePasswordWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionUnsafePasswordWindow(Gtk.Builder b) : base(b.GetRawOwnedObject("ManagePasswordWindow"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtPassword = new PasswordEntry(b.GetRawOwnedObject("txtPassword"));

            LoadInControls();
        }

        private void LoadInControls()
        {
            // Each call reloads the value from SecurityManager, so after Apply the entry shows the
            // stored value. When nothing is stored, the entry keeps its current text.
            this.txtPassword.Sensitive = false;

            if (!string.IsNullOrEmpty(SecurityManager.ConnectionUnsafePassword))
            {
                this.txtPassword.Password = SecurityManager.ConnectionUnsafePassword;
            }

            SetControlStates(false);
        }

        /// <summary>
        /// editMode true shows Apply and Cancel and enables the entry; false shows only Edit and
        /// disables the entry.
        /// </summary>
        private void SetControlStates(bool editMode)
        {
            this.butEdit.Visible = !editMode;
            this.txtPassword.Sensitive = editMode;
            this.butApply.Visible = editMode;
            this.butCancel.Visible = editMode;
        }

        private void OnCancel(object sender, EventArgs args)
        {
            SetControlStates(false);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            SetControlStates(true);
            this.txtPassword.Password = string.Empty;
            this.txtPassword.GrabFocus();
        }

        private void OnApply(object sender, EventArgs args)
        {
            // Any answer other than Yes abandons the edit and returns to view mode without saving.
            if (UIManager.ShowYesNoQuestionMessage(MsgResources.ApplyingUnsafePassword) != System.Windows.Forms.DialogResult.Yes)
            {
                SetControlStates(false);
                return;
            }

            // Connections are refreshed before the cache is read, so the re-save works on the
            // refreshed set.
            ConnectionManager.RefreshConnections();

            var dataSource = EngineCurrencyManager.CurrentUIEngine;
            var allConnections = dataSource.ConnectionsCache;
            // The new password is set on the settings object before ReSaveConnections receives
            // both the connections and those settings.
            dataSource.DataSourceSettings.ConnectionUnsafePassword = this.txtPassword.Password;

            ConnectionManager.DataSource.ReSaveConnections(allConnections, dataSource.DataSourceSettings);
            ConnectionManager.RefreshDataSourceSettings();

            UIManager.FrmMain.RefreshView(false);

            LoadInControls();
        }

        private void OnViewDecryptionCode(object sender, EventArgs args)
        {
            // This string is only text. It is handed to ViewLogWindow and shown in a monospace
            // font, and the window is destroyed once Run returns.
            const string script = @"public static string Decrypt(string encryptedString, string key)
{
    if (string.IsNullOrEmpty(encryptedString))
    {
        return encryptedString;
    }

    try
    {
        TripleDESCryptoServiceProvider tripleDesCryptoServiceProvider = new TripleDESCryptoServiceProvider();
        MD5CryptoServiceProvider cryptoServiceProvider = new MD5CryptoServiceProvider();

        string strTempKey = key;

        byte[] byteHash = cryptoServiceProvider.ComputeHash(Encoding.ASCII.GetBytes(strTempKey));

        tripleDesCryptoServiceProvider.Key = byteHash;

        tripleDesCryptoServiceProvider.Mode = CipherMode.ECB;

        byte[] byteBuff = Convert.FromBase64String(encryptedString);

        string strDecrypted =
            Encoding.UTF8.GetString(
                tripleDesCryptoServiceProvider.CreateDecryptor().TransformFinalBlock(
                    byteBuff, 0, byteBuff.Length));

        return strDecrypted;
    }
    catch (Exception)
    {
        return null;
    }
}";
            var dialog = new ViewLogWindow(script);
            dialog.SetMonospace();
            dialog.Run();
            dialog.Destroy();
        }
    }
}
