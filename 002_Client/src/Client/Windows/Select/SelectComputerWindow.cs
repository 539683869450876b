using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    /// <summary>
    /// Takes a host name: typed, or chosen among the hosts of the entries of the data source.
    /// </summary>
    public class SelectComputerWindow : BaseModalDialog
    {
        #region Constants

        private const int HOST_COL_INDEX = 0;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly TreeView tvComputers;
        [Builder.Object] private readonly Entry txtHost;

        #endregion

        #region Constructor

        public SelectComputerWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectComputerWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectComputerWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var store = new ListStore(typeof(string));
            Connection[] connections = ConnectionManager.Connections ?? Array.Empty<Connection>();

            foreach (string host in connections.Select(c => c.Host?.Trim())
                         .Where(h => !string.IsNullOrEmpty(h))
                         .Distinct(StringComparer.OrdinalIgnoreCase)
                         .OrderBy(h => h, StringComparer.OrdinalIgnoreCase))
            {
                store.AppendValues(host);
            }

            this.tvComputers.AppendColumn(UIResources.gbHost, new CellRendererText(), "text", HOST_COL_INDEX);
            this.tvComputers.Model = store;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public string SelectedHost { get; private set; } = string.Empty;

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.SelectedHost = string.Empty;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnHostChanged(object sender, EventArgs args)
        {
            this.btnOk.Sensitive = !string.IsNullOrWhiteSpace(this.txtHost.Text);
        }

        private void OnOk(object sender, EventArgs args)
        {
            string host = this.txtHost.Text.Trim();

            if (string.IsNullOrEmpty(host))
            {
                return;
            }

            this.SelectedHost = host;
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            if (this.tvComputers.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                this.txtHost.Text = model.GetValue(iter, HOST_COL_INDEX) as string ?? string.Empty;
            }
        }

        #endregion
    }
}
