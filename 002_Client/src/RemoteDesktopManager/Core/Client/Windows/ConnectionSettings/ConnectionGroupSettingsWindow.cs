/*
 * Settings window for group entries, with the edit mode fixed to Normal; its general tab receives
 * the connection and the new-entry flag.
 */
using Client.Views.Connections.GroupSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionGroupSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionGroupSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, ConnectionEditMode.Normal, isNew, showGeneral, canChangeType)
        {
        }

        protected override Widget GetGeneralSettings()
        {
            // Unlike the other settings windows, this view gets IsNew instead of the connection's
            // group.
            return new GroupGeneralSettingsView(this.Connection, this.IsNew);
        }
    }
}
