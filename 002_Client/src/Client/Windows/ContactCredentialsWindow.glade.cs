/*
 * Edits a CredentialInfo in place: the constructor loads its username, domain and password into
 * the entries, and the Ok handler writes them back to the same object the caller passed in.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using RemoteDesktopManager.AddOn;
using System;

namespace Client.Windows
{
    public partial class ContactCredentialsWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtUsername;

        [Gtk.Builder.Object]
        readonly Gtk.Entry txtDomain;

        readonly PasswordEntry txtPassword;

        private readonly CredentialInfo credentialInfo;

        public ContactCredentialsWindow(CredentialInfo credentialInfo, bool isViewMode) : this(credentialInfo, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private ContactCredentialsWindow(CredentialInfo credentialInfo, bool isViewMode, Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The visibility button, password entry and strength indicator are wrapped from
            // builder objects by id. The entry is linked to the hide-password button, and the
            // strength indicator is linked to the entry.
            new PasswordVisibilityButton(b.GetRawOwnedObject("butHidePassword"));
            this.txtPassword = new PasswordEntry(b.GetRawOwnedObject("txtPassword"), b.GetObject("butHidePassword") as Gtk.Button);
            new PasswordStrengthEntry(b.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

            this.credentialInfo = credentialInfo;
            this.txtUsername.Text = this.credentialInfo.UserName;
            this.txtDomain.Text = this.credentialInfo.Domain;
            this.txtPassword.Password = this.credentialInfo.Password;

            // View mode only stops the fields from taking focus; their values stay loaded.
            txtUsername.CanFocus = !isViewMode;
            txtDomain.CanFocus = !isViewMode;
            txtPassword.CanFocus = !isViewMode;
        }
    }
}
