using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The user interface page of an entry's settings: how its session is displayed and its tab.
    /// </summary>
    public class ConnectionUserInterfaceSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int COLUMN_VALUE = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly Entry txtTabTitle;
        [Builder.Object] private readonly Entry txtColor;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionUserInterfaceSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionUserInterfaceSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.TabTitle = this.txtTabTitle.Text;
            this.connection.Color = this.txtColor.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>(value => value == this.connection.DisplayMode);
            this.txtTabTitle.Text = this.connection.TabTitle ?? string.Empty;
            this.txtColor.Text = this.connection.Color ?? string.Empty;
        }
        #endregion
    }
}
