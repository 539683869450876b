using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.AssetSettings
{
    /// <summary>
    /// The hardware page of an entry's asset settings.
    /// </summary>
    public class ConnectionAssetSettingsHardwareView : Gtk.Grid
    {
        public ConnectionAssetSettingsHardwareView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsHardwareView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
    }
}
