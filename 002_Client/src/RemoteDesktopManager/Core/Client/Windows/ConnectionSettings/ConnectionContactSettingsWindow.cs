/*
 * Settings window for contact entries. The constructor forwards every argument unchanged to the
 * shared base settings window. The general tab is a contact-specific view built from the
 * connection and its group. GetDescriptors returns an empty array in place of a type list.
 */
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionContactSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionContactSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, connectionEditMode, isNew, showGeneral, canChangeType)
        {
        }

        protected override Widget GetGeneralSettings()
        {
            return new ContactGeneralSettingsView(this.Connection, this.Connection.Group);
        }

        protected override IConnectionTypeDescriptor[] GetDescriptors()
        {
            // Zero-length array rather than null, so callers that enumerate the descriptors simply
            // get nothing.
            return new IConnectionTypeDescriptor[0];
        }
    }
}
