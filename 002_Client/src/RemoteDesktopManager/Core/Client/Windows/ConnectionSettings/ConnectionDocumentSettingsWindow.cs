/*
 * Settings window for document entries. The edit mode is fixed to Normal, and the general tab is a
 * document view built from the connection and its group. Type changes are permitted only when the
 * base allows a multi-entry list.
 */
using Client.Views.Connections.DocumentSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionDocumentSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionDocumentSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, ConnectionEditMode.Normal, isNew, showGeneral, canChangeType)
        {
        }

        /// <summary>
        /// Overrides the base rule, so the canChangeType argument alone does not decide whether the
        /// type can change.
        /// </summary>
        public override bool AllowChangeType
        {
            get
            {
                return this.AllowMultiEntryList;
            }
        }

        protected override Widget GetGeneralSettings()
        {
            return new GeneralDocumentSettingsView(this.Connection, this.Connection.Group);
        }
    }
}
