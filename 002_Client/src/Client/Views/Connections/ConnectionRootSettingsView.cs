using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The settings page of the root entry: the host its sessions go through.
    /// </summary>
    public class ConnectionRootSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly Entry txtHost;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionRootSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionRootSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.Host = this.txtHost.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.txtHost.Text = this.connection.Host ?? string.Empty;
        }
        #endregion
    }
}
