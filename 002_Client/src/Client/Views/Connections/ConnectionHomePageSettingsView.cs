using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The home page of an entry's settings: the web page opened for it.
    /// </summary>
    public class ConnectionHomePageSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly Entry txtWebBrowserUrl;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionHomePageSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionHomePageSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.WebBrowserUrl = this.txtWebBrowserUrl.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.txtWebBrowserUrl.Text = this.connection.WebBrowserUrl ?? string.Empty;
        }
        #endregion
    }
}
