/*
 * Prompts for a database name and a password, then exposes both to the caller after the dialog
 * closes. The password field is wrapped in a PasswordEntry built from the builder's "txtPassword"
 * object. Ok is enabled only while that password is non-empty.
 */
using Client.Helpers;
using Client.Views.Controls;
using Gtk;
using System;

namespace Client.Windows
{
    public class OnePasswordPassphraseWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly Entry txtDatabase;
        [Builder.ObjectAttribute] private readonly Button butOk;

        #endregion

        /// <summary>
        /// Has no builder attribute, so Autoconnect does not fill it; the constructor assigns it
        /// explicitly.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public OnePasswordPassphraseWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private OnePasswordPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Wraps the raw "txtPassword" object after Autoconnect, so Password is usable only
            // once the constructor has finished.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));
        }

        #region Properties

        public String Database
        {
            get => this.txtDatabase.Text;
            set => this.txtDatabase.Text = value;
        }

        public String Password => this.txtPassword.Password;

        #endregion

        #region Events

        private void OnPasswordChange(object sender, EventArgs args)
        {
            // Only the password affects Ok; an empty database name does not disable it.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassword.Password);
        }

        #endregion
    }
}
