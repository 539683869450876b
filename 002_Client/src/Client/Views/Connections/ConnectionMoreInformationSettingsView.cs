using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The description page of an entry's settings.
    /// </summary>
    public class ConnectionMoreInformationSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly TextView txtDescription;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionMoreInformationSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionMoreInformationSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.Description = this.txtDescription.Buffer.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.txtDescription.Buffer.Text = this.connection.Description ?? string.Empty;
        }
        #endregion
    }
}
