/*
 * Settings window for credential entries. The edit mode is fixed to Normal, and type changes are
 * allowed only when the base permits a multi-entry list. Before saving, the credential type and
 * subtype are copied from the selected descriptor into the connection's credentials, then the base
 * save runs.
 */
using Client.Views.Connections.CredentialSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionCredentialsSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionCredentialsSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(connection, typeDescriptor, ConnectionEditMode.Normal, isNew, showGeneral, canChangeType)
        {
        }

        /// <summary>
        /// Type switching follows AllowMultiEntryList instead of the constructor's canChangeType
        /// argument.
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
            return new CredentialGeneralSettingsView(this.Connection, this.Connection.Group);
        }

        /// <summary>
        /// Both credential fields are written before base.Save, so whatever the base saves already
        /// carries the descriptor's type and subtype.
        /// </summary>
        protected override void Save()
        {
            this.Connection.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(this.Descriptor.TypeValue);
            this.Connection.Credentials.ConnectionSubType = this.Descriptor.SubType;
            base.Save();
        }
    }
}
