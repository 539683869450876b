using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The user interface page of the root entry's settings: how its sessions are displayed.
    /// </summary>
    public class ConnectionRootUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int COLUMN_VALUE = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionRootUserInterfaceSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionRootUserInterfaceSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            if (this.cbDisplayMode.GetActiveIter(out TreeIter cbDisplayModeIter))
            {
                this.connection.DisplayMode = (ConnectionDisplayMode)this.cbDisplayMode.Model.GetValue(cbDisplayModeIter, COLUMN_VALUE);
            }
            return true;
        }

        private void LoadSettings()
        {
            this.cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>(value => value == this.connection.DisplayMode);
        }
        #endregion
    }
}
