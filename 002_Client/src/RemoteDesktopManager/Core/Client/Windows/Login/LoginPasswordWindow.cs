/*
 * Modal password prompt with optional title, icon and label. Each one replaces the builder default
 * only when it is supplied. The typed password is copied into Password on Ok, and Password is
 * cleared on Cancel. The caller reads Password after the dialog responds.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows.Login
{
    public class LoginPasswordWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Label lblTitle;
        [Builder.Object] 
        private readonly Label lblPassword;

        [Builder.Object]
        private readonly Gtk.Image imgLogo;

        private readonly PasswordEntry txtPassword;

        public LoginPasswordWindow(string title, Daldevel.Drawing.Image icon, string passwordLabel = null) : 
            this(title, icon, passwordLabel, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Login/LoginPasswordWindow.cs"))
        {
        }

        private LoginPasswordWindow(string title, Daldevel.Drawing.Image icon, string passwordLabel, Builder builder) :
            base(builder.GetRawOwnedObject("LoginPasswordWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The visibility button wrapper is not kept; the PasswordEntry receives the same
            // button by a second lookup.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butTogglePasswordVisibility"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butTogglePasswordVisibility") as Button);

            // A null or empty title keeps the builder's label text.
            if (!string.IsNullOrEmpty(title))
            {
                this.lblTitle.Text = title;
            }

            if (icon != null)
            {
                this.imgLogo.Pixbuf = icon.ToPixbuf();
            }

            // Only null is skipped, so an empty string clears the label.
            if (passwordLabel != null)
            {
                this.lblPassword.Text = passwordLabel;
            }
        }

        /// <summary>
        /// Null until a button handler runs; it is not read live from the entry.
        /// </summary>
        public string Password
        {
            get;
            private set;
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Cancel sets an empty string, so the caller gets "" rather than a stale or null
            // value.
            this.Password = string.Empty;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Password = this.txtPassword.Password;
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
