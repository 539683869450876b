/*
 * Settings window for data entries: all constructor arguments go to the base unchanged, and the
 * general tab is a data-entry view bound to the connection and its group.
 */
using Client.Views.Connections.DataEntrySettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionDataEntrySettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionDataEntrySettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, connectionEditMode, isNew, showGeneral, canChangeType)
        {
        }
        protected override Widget GetGeneralSettings()
        {
            return new DataEntryGeneralSettingsView(this.Connection, this.Connection.Group);
        }
    }
}
