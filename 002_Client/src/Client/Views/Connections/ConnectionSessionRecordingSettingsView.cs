using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The session recording page of an entry's settings.
    /// </summary>
    public class ConnectionSessionRecordingSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int COLUMN_VALUE = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ComboBox cbMode;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionSessionRecordingSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionSessionRecordingSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
                this.connection.Recording.Mode = (SessionRecordingMode)this.cbMode.Model.GetValue(cbModeIter, COLUMN_VALUE);
            }
            return true;
        }

        private void LoadSettings()
        {
            this.cbMode.PopulateLocalized<SessionRecordingMode>(value => value == this.connection.Recording.Mode);
        }
        #endregion
    }
}
