using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The advanced page of an entry's settings.
    /// </summary>
    public class ConnectionAdvancedSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkOpenEmbedded;
        [Builder.Object] private readonly CheckButton chkExcludeFromNotifications;
        [Builder.Object] private readonly CheckButton chkDisableUserSpecificSettings;
        [Builder.Object] private readonly Entry txtAlternateShell;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionAdvancedSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAdvancedSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.OpenEmbedded = this.chkOpenEmbedded.Active;
            this.connection.ExcludeFromNotifications = this.chkExcludeFromNotifications.Active;
            this.connection.DisableUserSpecificSettings = this.chkDisableUserSpecificSettings.Active;
            this.connection.AlternateShell = this.txtAlternateShell.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.chkOpenEmbedded.Active = this.connection.OpenEmbedded;
            this.chkExcludeFromNotifications.Active = this.connection.ExcludeFromNotifications;
            this.chkDisableUserSpecificSettings.Active = this.connection.DisableUserSpecificSettings;
            this.txtAlternateShell.Text = this.connection.AlternateShell ?? string.Empty;
        }
        #endregion
    }
}
