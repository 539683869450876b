/*
 * Modal prompt for one SSH keyboard-interactive answer. The server's prompt text goes into the
 * label, the entry is wrapped in a PasswordEntry with a visibility toggle, and Ok is enabled only
 * while the entry has text.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;

namespace Client.Windows.Login
{
    public class SshInteractiveAuthenticationWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Label lblPassword;

        [Builder.Object]
        private readonly Entry txtPassword;

        public SshInteractiveAuthenticationWindow(string text) : this(text, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Login/SshInteractiveAuthenticationWindow.cs"))
        {
        }

        private SshInteractiveAuthenticationWindow(string text, Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Replaces the builder-bound entry with a PasswordEntry wrapper around the raw widget.
            // Password reads this field's Text.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butVisibility") as Button);
            this.lblPassword.Text = text;
        }

        public string Password
        {
            get { return this.txtPassword.Text; }
        }

        /// <summary>
        /// Unlike the code dialog, whitespace counts as input, so a single space enables Ok.
        /// </summary>
        private void OnTxtCodeChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPassword.Text);
        }
    }
}
