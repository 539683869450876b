using Client.Views.Connections.DataEntrySettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    /// <summary>
    /// The settings window of a session entry (any kind that has no settings window of its own).
    /// </summary>
    public sealed class ConnectionSessionSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionSessionSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, connectionEditMode, isNew, showGeneral, canChangeType)
        {
        }

        /// <summary>
        /// The name and folder of the entry, on the general page that data entries use too; the root of the data source has neither.
        /// </summary>
        protected override Widget GetGeneralSettings()
        {
            return this.Connection.ConnectionType == ConnectionType.Root ? null : new DataEntryGeneralSettingsView(this.Connection, this.Connection.Group);
        }
    }
}
