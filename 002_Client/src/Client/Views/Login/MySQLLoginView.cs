using Client.Helpers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the credentials of a MySQL data source, showing its schema.
    /// </summary>
    public class MySQLLoginView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblOfflinePrompt;
        [Builder.Object] private readonly Label lblSchema;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPassword;
        #endregion

        #region Constructors
        public MySQLLoginView(bool isOfflinePrompt) : this(BuilderHelper.CreateBuilder(), isOfflinePrompt)
        {
        }

        private MySQLLoginView(Builder builder, bool isOfflinePrompt) : base(builder.GetRawOwnedObject("MySQLLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblOfflinePrompt.Visible = isOfflinePrompt;
        }
        #endregion

        #region Properties
        public string Password => this.txtPassword.Text;

        public string Schema
        {
            get => this.lblSchema.Text;
            set => this.lblSchema.Text = value ?? string.Empty;
        }

        public string Username
        {
            get => this.txtUsername.Text;
            set => this.txtUsername.Text = value ?? string.Empty;
        }

        public bool UsernameEditable
        {
            get => this.txtUsername.IsEditable;
            set => this.txtUsername.IsEditable = value;
        }
        #endregion
    }
}
