using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.AssetSettings
{
    /// <summary>
    /// The general page of an entry's asset settings: the host the entry stands for, kept up to date while the host is edited.
    /// </summary>
    public class ConnectionAssetSettingsGeneralView : Gtk.Grid
    {
        [Gtk.Builder.Object] private readonly Gtk.Label lblHostValue;

        public ConnectionAssetSettingsGeneralView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsGeneralView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Host = connection == null ? string.Empty : ConnectionTypeManager.GetHost(connection);
        }

        public string Host
        {
            get => this.lblHostValue.Text;
            set => this.lblHostValue.Text = value ?? string.Empty;
        }
    }
}
