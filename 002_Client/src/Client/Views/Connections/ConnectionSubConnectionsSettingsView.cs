using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The sub connections page of an entry's settings: the entries kept inside it.
    /// </summary>
    public class ConnectionSubConnectionsSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly ListStore storeItems;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionSubConnectionsSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionSubConnectionsSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        private void LoadSettings()
        {
            foreach (Connection child in this.connection.Children ?? new System.Collections.Generic.List<Connection>())
            {
                this.storeItems.AppendValues(child.Name ?? string.Empty, child.ConnectionType.ToString(), child.Host ?? string.Empty);
            }
        }
        #endregion
    }
}
