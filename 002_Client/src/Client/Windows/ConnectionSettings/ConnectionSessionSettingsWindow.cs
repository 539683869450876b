using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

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
    }
}
