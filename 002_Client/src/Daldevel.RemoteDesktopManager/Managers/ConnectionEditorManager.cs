using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Picks the settings window that edits an entry, by the kind of entry.
    /// </summary>
    public static class ConnectionEditorManager
    {
        #region Methods
        public static BaseConnectionSettingsWindow GetEditor(ConnectionEditorParameters parameters)
        {
            return GetEditor(parameters.Connection, parameters.ConnectionEditMode, parameters.IsNew, parameters.ShowSidebar, parameters.IsNew);
        }

        public static BaseConnectionSettingsWindow GetEditor(Connection connection, ConnectionEditMode editMode)
        {
            return GetEditor(connection, editMode, false, true, false);
        }

        public static BaseConnectionSettingsWindow GetEditor(Connection connection, ConnectionEditMode editMode, bool isNew, bool showGeneral, bool canChangeType)
        {
            IConnectionTypeDescriptor descriptor = ConnectionTypeService.Find(connection);

            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                    return new ConnectionGroupSettingsWindow(connection, descriptor, isNew, showGeneral, canChangeType);
                case ConnectionType.Credential:
                    return new ConnectionCredentialsSettingsWindow(connection, descriptor, isNew, showGeneral, canChangeType);
                case ConnectionType.Document:
                    return new ConnectionDocumentSettingsWindow(connection, descriptor, isNew, showGeneral, canChangeType);
                case ConnectionType.Contact:
                    return new ConnectionContactSettingsWindow(connection, descriptor, editMode, isNew, showGeneral, canChangeType);
                case ConnectionType.DataEntry:
                    return new ConnectionDataEntrySettingsWindow(connection, descriptor, editMode, isNew, showGeneral, canChangeType);
                default:
                    return new ConnectionSessionSettingsWindow(connection, descriptor, editMode, isNew, showGeneral, canChangeType);
            }
        }
        #endregion
    }
}
