using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Picks the kind of the entry to add, and how many to add, among the kinds the add command allows.
    /// </summary>
    public class AddConnectionWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_NAME = 0;
        private const int COLUMN_TYPE = 1;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeTypes;
        [Builder.Object] private readonly TreeView tvTypes;
        [Builder.Object] private readonly SpinButton spnAddBatch;
        private AddConnectionType addConnectionType = AddConnectionType.All;
        #endregion

        #region Constructors
        public AddConnectionWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AddConnectionWindow(Builder builder) : base(builder.GetRawOwnedObject("AddConnectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.spnAddBatch.Adjustment.Lower = 1;
            this.spnAddBatch.Value = 1;
            this.LoadTypes();
        }
        #endregion

        #region Properties
        public int AddBatch => Math.Max(1, this.spnAddBatch.ValueAsInt);

        public AddConnectionType AddConnectionType
        {
            get => this.addConnectionType;
            set
            {
                this.addConnectionType = value;
                this.LoadTypes();
            }
        }

        public bool CanLoadImportTypes { get; set; } = true;

        public Connection CurrentConnectionForTemplates { get; set; }

        public bool IsChild { get; set; }

        /// <summary>
        /// A new entry of the selected kind, in the group of the entry the command was given on.
        /// </summary>
        public Connection SelectedConnection
        {
            get
            {
                if (!this.tvTypes.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                string[] key = ((string)this.storeTypes.GetValue(iter, COLUMN_TYPE)).Split('|');
                var connectionType = (ConnectionType)Enum.Parse(typeof(ConnectionType), key[0]);
                Connection connection = ConnectionService.CreateConnectionInstance(connectionType, true);
                KindDescriptors(connectionType).FirstOrDefault(d => key.Length > 1 && d.GetType().FullName == key[1])?.ApplyType(connection);
                connection.Group = this.CurrentConnectionForTemplates?.ConnectionType == ConnectionType.Group ? this.CurrentConnectionForTemplates.Group : this.CurrentConnectionForTemplates?.GroupMain;
                return connection;
            }
        }
        #endregion

        #region Event Handlers
        private void OnTvTypesRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Accept);
        }
        #endregion

        #region Methods
        public Connection[] GetList()
        {
            Connection connection = this.SelectedConnection;
            return connection == null ? new Connection[0] : new[] { connection };
        }

        private IEnumerable<ConnectionType> GetTypes()
        {
            switch (this.addConnectionType)
            {
                case AddConnectionType.Credential:
                case AddConnectionType.CredentialEntry:
                case AddConnectionType.Credentials:
                    return new[] { ConnectionType.Credential };
                case AddConnectionType.DataEntry:
                case AddConnectionType.DataEntries:
                    return new[] { ConnectionType.DataEntry };
                case AddConnectionType.WebBrowser:
                    return new[] { ConnectionType.WebBrowser };
                case AddConnectionType.Document:
                    return new[] { ConnectionType.Document };
                case AddConnectionType.Group:
                    return new[] { ConnectionType.Group };
                case AddConnectionType.Connection:
                    return SessionTypes();
                default:
                    return SessionTypes().Concat(new[] { ConnectionType.Group, ConnectionType.Credential, ConnectionType.DataEntry, ConnectionType.Document, ConnectionType.Contact });
            }
        }

        private void LoadTypes()
        {
            this.storeTypes.Clear();

            foreach (ConnectionType connectionType in this.GetTypes().Distinct())
            {
                BaseConnectionTypeDescriptor[] kinds = KindDescriptors(connectionType);

                if (kinds.Length == 0)
                {
                    this.storeTypes.AppendValues(ConnectionTypeService.Find(connectionType, null)?.Name ?? connectionType.ToString(), connectionType.ToString());
                }

                foreach (BaseConnectionTypeDescriptor kind in kinds)
                {
                    this.storeTypes.AppendValues(connectionType + ": " + kind.Name, connectionType + "|" + kind.GetType().FullName);
                }
            }

            if (this.storeTypes.GetIterFirst(out TreeIter iter))
            {
                this.tvTypes.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// The kinds of credentials, documents, data entries and contacts that have a settings view, each offered on its own, the default kind first.
        /// </summary>
        private static BaseConnectionTypeDescriptor[] KindDescriptors(ConnectionType connectionType)
        {
            IEnumerable<BaseConnectionTypeDescriptor> family;
            switch (connectionType)
            {
                case ConnectionType.Credential:
                    family = CredentialTypeService.Descriptors;
                    break;
                case ConnectionType.Document:
                    family = DocumentTypeService.Descriptors;
                    break;
                case ConnectionType.DataEntry:
                    family = DataEntryConnectionTypeService.Descriptors;
                    break;
                case ConnectionType.Contact:
                    family = ContactTypeService.Descriptors;
                    break;
                default:
                    return new BaseConnectionTypeDescriptor[0];
            }

            return family.Where(d => !string.IsNullOrEmpty(d.Name) && Views.Connections.SettingsViewFactories.SettingsView.HasEditor(d)).OrderBy(d => d.GetType().Name.Contains("Default") ? 0 : 1).ThenBy(d => d.Name).ToArray();
        }

        private static IEnumerable<ConnectionType> SessionTypes()
        {
            return ConnectionTypeService.Descriptors.Select(d => d.ConnectionType).Where(t => ConnectionDefinitionService.IsSessionType(new Connection { ConnectionType = t }));
        }
        #endregion
    }
}
