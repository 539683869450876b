using Client.Helpers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for a username, password and domain.
    /// </summary>
    public class UserLoginView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Image imgLogo;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtDomain;
        #endregion

        #region Constructors
        public UserLoginView(Window parent) : this(BuilderHelper.CreateBuilder(), parent)
        {
        }

        private UserLoginView(Builder builder, Window parent) : base(builder.GetRawOwnedObject("UserLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (parent != null)
            {
                this.TransientFor = parent;
            }
        }
        #endregion

        #region Properties
        public string Domain
        {
            get => this.txtDomain.Text;
            set => this.txtDomain.Text = value ?? string.Empty;
        }

        public Gdk.Pixbuf Image
        {
            get => this.imgLogo.Pixbuf;
            set => this.imgLogo.Pixbuf = value;
        }

        public string Password
        {
            get => this.txtPassword.Text;
            set => this.txtPassword.Text = value ?? string.Empty;
        }

        public string Username
        {
            get => this.txtUsername.Text;
            set => this.txtUsername.Text = value ?? string.Empty;
        }
        #endregion
    }
}
