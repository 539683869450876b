using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Shows the user name, domain and password of an entry, read-only.
    /// </summary>
    public class ViewPasswordWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblConnectionName;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtPassword;
        #endregion

        #region Constructors
        public ViewPasswordWindow(Connection connection, string userName, string domain, string password, OpenSessionComment comment) : this(connection, userName, domain, password, BuilderHelper.CreateBuilder())
        {
        }

        private ViewPasswordWindow(Connection connection, string userName, string domain, string password, Builder builder) : base(builder.GetRawOwnedObject("ViewPasswordWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblConnectionName.Text = connection?.Name ?? string.Empty;
            this.txtUserName.Text = userName ?? string.Empty;
            this.txtDomain.Text = domain ?? string.Empty;
            this.txtPassword.Text = password ?? string.Empty;
            this.txtUserName.IsEditable = false;
            this.txtDomain.IsEditable = false;
            this.txtPassword.IsEditable = false;
        }
        #endregion
    }
}
