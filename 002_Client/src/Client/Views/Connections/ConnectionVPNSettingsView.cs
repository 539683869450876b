using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The VPN page of an entry's settings: whether a VPN opens before the session, and when it closes.
    /// </summary>
    public class ConnectionVPNSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int COLUMN_VALUE = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly ComboBox cbCloseMode;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionVPNSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionVPNSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            if (this.cbMode.GetActiveIter(out TreeIter cbModeIter))
            {
                this.connection.VPN.Mode = (VPNMode)this.cbMode.Model.GetValue(cbModeIter, COLUMN_VALUE);
            }

            if (this.cbCloseMode.GetActiveIter(out TreeIter cbCloseModeIter))
            {
                this.connection.VPN.CloseMode = (VPNCloseMode)this.cbCloseMode.Model.GetValue(cbCloseModeIter, COLUMN_VALUE);
            }
            return true;
        }

        private void LoadSettings()
        {
            this.cbMode.PopulateLocalized<VPNMode>(value => value == this.connection.VPN.Mode);
            this.cbCloseMode.PopulateLocalized<VPNCloseMode>(value => value == this.connection.VPN.CloseMode);
        }
        #endregion
    }
}
