using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The security page of an entry's settings: check-out and clipboard.
    /// </summary>
    public class ConnectionSecuritySettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkCheckOutRequired;
        [Builder.Object] private readonly CheckButton chkCheckOutCommentRequired;
        [Builder.Object] private readonly CheckButton chkCheckOutAutomatic;
        [Builder.Object] private readonly CheckButton chkAllowClipboard;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionSecuritySettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionSecuritySettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            this.connection.Security.CheckOutRequired = this.chkCheckOutRequired.Active;
            this.connection.Security.CheckOutCommentRequired = this.chkCheckOutCommentRequired.Active;
            this.connection.Security.CheckOutAutomatic = this.chkCheckOutAutomatic.Active;
            this.connection.AllowClipboard = this.chkAllowClipboard.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.chkCheckOutRequired.Active = this.connection.Security.CheckOutRequired;
            this.chkCheckOutCommentRequired.Active = this.connection.Security.CheckOutCommentRequired;
            this.chkCheckOutAutomatic.Active = this.connection.Security.CheckOutAutomatic;
            this.chkAllowClipboard.Active = this.connection.AllowClipboard;
        }
        #endregion
    }
}
