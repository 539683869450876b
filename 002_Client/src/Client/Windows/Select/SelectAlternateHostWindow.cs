using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the alternate hosts given and returns the one chosen.
    /// </summary>
    public class SelectAlternateHostWindow : BaseModalDialog
    {
        #region Constants

        private const int HOST_COL_INDEX = 0;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly TreeView tvHosts;

        #endregion

        #region Constructor

        public SelectAlternateHostWindow(string[] alternateHosts) : this(alternateHosts, BuilderHelper.CreateBuilder())
        {
        }

        private SelectAlternateHostWindow(string[] alternateHosts, Builder builder) : base(builder.GetRawOwnedObject("SelectAlternateHostWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var store = new ListStore(typeof(string));

            foreach (string host in alternateHosts ?? Array.Empty<string>())
            {
                if (!string.IsNullOrWhiteSpace(host))
                {
                    store.AppendValues(host.Trim());
                }
            }

            this.tvHosts.AppendColumn(UIResources.gbHost, new CellRendererText(), "text", HOST_COL_INDEX);
            this.tvHosts.Model = store;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public string SelectedItem { get; private set; }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.SelectedItem = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.SelectedItem))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SelectedItem = this.tvHosts.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, HOST_COL_INDEX) as string
                : null;

            this.btnOk.Sensitive = !string.IsNullOrEmpty(this.SelectedItem);
        }

        #endregion
    }
}
