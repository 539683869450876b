using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The password management page of an entry's settings: what may be done with its password.
    /// </summary>
    public class ConnectionPasswordManagementSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkAllowPasswordVariable;
        [Builder.Object] private readonly CheckButton chkAllowViewPasswordAction;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionPasswordManagementSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionPasswordManagementSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.AllowPasswordVariable = this.chkAllowPasswordVariable.Active;
            this.connection.AllowViewPasswordAction = this.chkAllowViewPasswordAction.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.chkAllowPasswordVariable.Active = this.connection.AllowPasswordVariable;
            this.chkAllowViewPasswordAction.Active = this.connection.AllowViewPasswordAction;
        }
        #endregion
    }
}
