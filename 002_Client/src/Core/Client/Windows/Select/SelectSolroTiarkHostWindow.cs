/*
 * Returns a host string taken from one of two sources. The first is the text of an editable combo
 * of suggested machines, typed or picked. The second is a connection selected in a tree of the
 * supplied connections. Entry text wins over the tree selection in SelectedHost, and
 * SetControlStates disables the connection frame while text is present. When access is restricted
 * to the remote machines, the frame is hidden, the tree is not loaded and the combo entry is made
 * read-only, so only the suggested list stays usable.
 */
using Client.Helpers;
using Client.Views.Controls;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.Select
{
    public class SelectSolroTiarkHostWindow : BaseModalDialog
    {
        private const int TREE_COLUMN_IMAGE = 0;
        private const int TREE_COLUMN_NAME = 1;
        private const int TREE_COLUMN_HOST = 2;
        private const int COMBOBOX_COLUMN_NAME = 0;

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly ComboBox cbSuggestedMachines;
        [Builder.Object] private readonly ListStore storeSuggestedMachines;
        [Builder.Object] private readonly Frame frmVault;

        private readonly ConnectionTreeView tvHosts;
        private readonly bool accessRestrictedToRemoteMachines;
        private readonly Connection[] loadedConnections;
        private readonly string[] remoteMachines;

        public SelectSolroTiarkHostWindow(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
            : this(connections, remoteMachines, accessRestrictedToRemoteMachines, BuilderHelper.CreateBuilder())
        {
        }

        private SelectSolroTiarkHostWindow(Connection[] connections, string[] remoteMachines, bool accessRestrictedToRemoteMachines, Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.loadedConnections = connections;
            this.remoteMachines = remoteMachines;
            this.accessRestrictedToRemoteMachines = accessRestrictedToRemoteMachines;
            this.tvHosts = new ConnectionTreeView(builder.GetRawOwnedObject("tvHosts")) { UseOptionFilter = false };
            this.tvHosts.Selection.Mode = SelectionMode.Single;

            // Each suggested machine becomes a one-column row of the combo store; a null array
            // adds nothing.
            this.remoteMachines?.ForEach(m => { this.storeSuggestedMachines.AppendValues(m); });
            // In restricted mode no connections are loaded, so the tree cannot supply a host and
            // the combo is the only source.
            if (this.accessRestrictedToRemoteMachines)
            {
                this.frmVault.Visible = false;
                this.cbSuggestedMachines.Entry.Sensitive = false;
            }
            else
            {
                this.tvHosts.LoadConnectionList(this.loadedConnections);
            }
            
            
            // The initial expansion follows the user's ExpandSelectionTreeView option.
            if (OptionManager.Options.ExpandSelectionTreeView)
            {
                this.tvHosts.ExpandAll();
            }
            else
            {
                this.tvHosts.CollapseAll();
            }

            this.tvHosts.Selection.Changed += OnSelectionChange;
            this.SetControlStates();
        }

        /// <summary>
        /// Non-empty entry text is returned unchanged. Otherwise the Connection in column 2 of the
        /// selected row is resolved with ConnectionTypeManager.GetHost and passed through
        /// VariableManager.FormatAddhoc together with that connection. Returns null when neither
        /// source gives a value, for example when the selected row holds no Connection.
        /// </summary>
        public string SelectedHost
        {
            get
            {
                if (!string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text))
                    return this.cbSuggestedMachines.Entry.Text;

                ITreeModel model;
                TreeIter iter;
                if (!this.tvHosts.Selection.GetSelected(out model, out iter))
                    return null;

                if (!(model.GetValue(iter, TREE_COLUMN_HOST) is Connection connection))
                    return null;

                return VariableManager.FormatAddhoc(ConnectionTypeManager.GetHost(connection), false, connection);
            }
        }

        private void SetControlStates()
        {
            // The frame is disabled whenever there is text, which matches SelectedHost giving the
            // text priority. OK is enabled when either source has something.
            this.frmVault.Sensitive = string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text);
            this.butOk.Sensitive = !ArrayUtils.IsNullOrEmpty(tvHosts.CurrentSelectedNodes) || !string.IsNullOrEmpty(this.cbSuggestedMachines.Entry.Text);
        }

        private void OnClearSuggestedMachines(object sender, System.EventArgs args)
        {
            // Emptying the entry makes SelectedHost fall back to the tree selection.
            this.cbSuggestedMachines.Entry.Text = string.Empty;
        }

        private void OnSuggestedMachineChange(object sender, System.EventArgs args)
        {
            SetControlStates();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            // Uses SelectedHost rather than the selected nodes, so a selected row without a
            // Connection, with no entry text, leaves OK disabled.
            this.butOk.Sensitive = this.SelectedHost is not null;
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            this.tvHosts.CustomFilterString = this.txtSearch.Text;
            this.tvHosts.ApplyFilter(this.txtSearch.Text);
        }

        /// <summary>
        /// Row activation acts as OK only while OK is enabled.
        /// </summary>
        private void OnSelect(object sender, Gtk.RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
                this.butOk.Click();
        }
    }
}
