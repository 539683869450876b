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
            IConnectionTypeDescriptor descriptor = FindDescriptor(connection) ?? new BaseConnectionTypeDescriptor(connection.ConnectionType);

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

        /// <summary>
        /// The descriptor of the entry's kind, found as ActionManager finds it: folders, data entries, contacts, credentials and documents have their own.
        /// An entry of no known kind (a data entry that holds none) gets one that only names its type.
        /// </summary>
        private static IConnectionTypeDescriptor FindDescriptor(Connection connection)
        {
            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                    return GroupConnectionTypeManager.Find(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);
                case ConnectionType.Credential:
                    return CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
                case ConnectionType.Document:
                    return DocumentTypeService.Find(connection.Document.DocumentType, connection.Document.ConnectionSubType);
                case ConnectionType.Contact:
                    return ContactTypeManager.Find(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);
                case ConnectionType.DataEntry:
                    return DataEntryConnectionTypeManager.Find(connection.DataEntry.CommonConnectionType(), connection.DataEntry.CommonConnectionSubType());
                default:
                    return ConnectionTypeService.GetDescriptor(connection);
            }
        }
        #endregion
    }
}
