using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The permissions page of an entry's settings: the rights set on the entry and the roles that hold them.
    /// </summary>
    public class ConnectionPermissionsSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly ListStore storeItems;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionPermissionsSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionPermissionsSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            foreach (ConnectionPermission permission in this.connection.Security?.Permissions ?? new ConnectionPermission[0])
            {
                this.storeItems.AppendValues(permission.Right.ToString(), permission.Override.ToString(), string.Join(", ", permission.Roles ?? new string[0]));
            }
        }
        #endregion
    }
}
