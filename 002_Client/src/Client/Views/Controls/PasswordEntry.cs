using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls
{
    /// <summary>
    /// An entry that masks the password it holds; its visibility button, when it has one, reveals or hides it.
    /// When the password belongs to an entry (TouchConnection), it is revealed only to a user who may view that entry's password.
    /// </summary>
    public class PasswordEntry : Gtk.Entry
    {
        #region Variables
        private readonly Gtk.Button visibilityButton;
        private Connection touchConnection;
        #endregion

        #region Constructors
        public PasswordEntry(IntPtr raw) : this(raw, null)
        {
        }

        public PasswordEntry(IntPtr raw, Gtk.Button visibilityButton) : base(raw)
        {
            this.Visibility = false;
            this.visibilityButton = visibilityButton;

            if (this.visibilityButton != null)
            {
                this.visibilityButton.Clicked += this.OnVisibilityButtonClicked;
            }
        }
        #endregion

        #region Properties
        public string Password
        {
            get => this.Text;
            set => this.Text = value ?? string.Empty;
        }

        public bool IsRevealed => this.Visibility;

        public Connection TouchConnection
        {
            get => this.touchConnection;
            set
            {
                this.touchConnection = value;

                if (this.visibilityButton != null)
                {
                    this.visibilityButton.Sensitive = this.CanReveal;
                }

                if (!this.CanReveal)
                {
                    this.SetRevealed(false);
                }
            }
        }

        private bool CanReveal => this.touchConnection == null || SecurityRoleManager.CanViewPassword(this.touchConnection);
        #endregion

        #region Methods
        public void SetRevealed(bool revealed)
        {
            this.Visibility = revealed && this.CanReveal;

            if (this.visibilityButton is PasswordVisibilityButton button)
            {
                button.IsRevealed = this.Visibility;
            }
        }

        private void OnVisibilityButtonClicked(object sender, EventArgs e)
        {
            this.SetRevealed(!this.Visibility);
        }
        #endregion
    }
}
