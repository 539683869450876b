using Client.Helpers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the credentials of a Daldevel Server data source; it can also unlock the application, open the offline copy, or go offline (Reject).
    /// </summary>
    public class RDMSLoginView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblOfflinePrompt;
        [Builder.Object] private readonly Label lblUnlock;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Button btnGoOffline;
        #endregion

        #region Constructors
        public RDMSLoginView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDMSLoginView(Builder builder) : base(builder.GetRawOwnedObject("RDMSLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public bool CanChangeUser { get; set; } = true;

        public bool IsOfflinePrompt { get; set; }

        public string Password
        {
            get => this.txtPassword.Text;
            set => this.txtPassword.Text = value ?? string.Empty;
        }

        public bool ShowGoOffline { get; set; }

        public bool UnlockMode { get; set; }

        public string Username
        {
            get => this.txtUsername.Text;
            set => this.txtUsername.Text = value ?? string.Empty;
        }
        #endregion

        #region Methods
        public void SetControlStates()
        {
            this.lblOfflinePrompt.Visible = this.IsOfflinePrompt;
            this.lblUnlock.Visible = this.UnlockMode;
            this.txtUsername.IsEditable = this.CanChangeUser && !this.UnlockMode;
            this.btnGoOffline.Visible = this.ShowGoOffline && !this.IsOfflinePrompt && !this.UnlockMode;

            if (this.txtUsername.IsEditable && string.IsNullOrEmpty(this.txtUsername.Text))
            {
                this.txtUsername.GrabFocus();
            }
            else
            {
                this.txtPassword.GrabFocus();
            }
        }
        #endregion
    }
}
