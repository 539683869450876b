using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the credential entries given, those of the vault and those of the private vault under their own roots, and returns the one chosen.
    /// </summary>
    public class SelectCredentialWindow : BaseModalDialog
    {
        #region Constants

        private const int NAME_COL_INDEX = 0;
        private const int GROUP_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly Label lblGroup;
        [Builder.Object] private readonly SearchEntry seSearch;
        [Builder.Object] private readonly TreeView tvCredentials;

        private readonly Connection[] credentials;
        private readonly Connection[] privateCredentials;
        private readonly TreeStore store;
        private bool hideSharedCredentials;

        #endregion

        #region Constructor

        public SelectCredentialWindow(Connection[] credentials, Connection[] privateCredentials, string groupName, bool hideUseMyPersonalCredentials,
            bool hideUseSessionCredentials, bool hideUseDefaultCredentials, bool hideCustom) : this(credentials, privateCredentials, groupName, BuilderHelper.CreateBuilder())
        {
        }

        private SelectCredentialWindow(Connection[] credentials, Connection[] privateCredentials, string groupName, Builder builder) : base(builder.GetRawOwnedObject("SelectCredentialWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.credentials = credentials ?? Array.Empty<Connection>();
            this.privateCredentials = privateCredentials ?? Array.Empty<Connection>();

            this.lblGroup.Text = groupName ?? string.Empty;
            this.lblGroup.Visible = !string.IsNullOrEmpty(groupName);

            this.store = new TreeStore(typeof(string), typeof(string), typeof(Connection));
            this.tvCredentials.AppendColumn(UIResources.gbName, new CellRendererText(), "text", NAME_COL_INDEX);
            this.tvCredentials.AppendColumn(UIResources.lblFolder, new CellRendererText(), "text", GROUP_COL_INDEX);
            this.tvCredentials.Model = this.store;

            this.FillTree();
        }

        #endregion

        #region Properties

        public bool HideSharedCredentials
        {
            get => this.hideSharedCredentials;
            set
            {
                this.hideSharedCredentials = value;
                this.FillTree();
            }
        }

        public Connection SelectedConnection { get; private set; }

        #endregion

        #region Methods

        private void AddRoot(string rootName, Connection[] connections, string searchText)
        {
            Connection[] matches = connections
                .Where(c => c != null)
                .Where(c => string.IsNullOrEmpty(searchText)
                            || (c.Name ?? string.Empty).ToUpperInvariant().Contains(searchText)
                            || (c.Group ?? string.Empty).ToUpperInvariant().Contains(searchText))
                .OrderBy(c => c.Group ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(c => c.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();

            if (matches.Length == 0)
            {
                return;
            }

            TreeIter root = this.store.AppendValues(rootName, string.Empty);

            foreach (Connection connection in matches)
            {
                this.store.AppendValues(root, connection.Name ?? string.Empty, connection.Group ?? string.Empty, connection);
            }
        }

        private void FillTree()
        {
            string searchText = this.seSearch.Text.ToUpperInvariant();

            this.store.Clear();
            this.SelectedConnection = null;
            this.btnOk.Sensitive = false;

            if (!this.HideSharedCredentials)
            {
                this.AddRoot(UIResources.gbVault, this.credentials, searchText);
            }

            this.AddRoot(UIResources.gbPrivateVault, this.privateCredentials, searchText);
            this.tvCredentials.ExpandAll();
        }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.SelectedConnection = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.SelectedConnection == null)
            {
                return;
            }

            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            this.FillTree();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SelectedConnection = this.tvCredentials.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, OBJECT_COL_INDEX) as Connection
                : null;

            this.btnOk.Sensitive = this.SelectedConnection != null;
        }

        #endregion
    }
}
