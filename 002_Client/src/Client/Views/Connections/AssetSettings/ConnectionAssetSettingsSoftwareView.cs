using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.AssetSettings
{
    /// <summary>
    /// The software page of an entry's asset settings.
    /// </summary>
    public class ConnectionAssetSettingsSoftwareView : Gtk.Grid
    {
        public ConnectionAssetSettingsSoftwareView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsSoftwareView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
    }
}
