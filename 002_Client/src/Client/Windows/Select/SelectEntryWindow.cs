using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the entries given, with their folder, and returns the one chosen.
    /// </summary>
    public class SelectEntryWindow : BaseModalDialog
    {
        #region Constants

        private const int NAME_COL_INDEX = 0;
        private const int GROUP_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly Gtk.Image imgHeader;
        [Builder.Object] private readonly Label lblHeader;
        [Builder.Object] private readonly SearchEntry seSearch;
        [Builder.Object] private readonly TreeView tvEntries;

        private readonly TreeModelFilter filter;
        private readonly ListStore store;

        #endregion

        #region Constructor

        public SelectEntryWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.store = new ListStore(typeof(string), typeof(string), typeof(Connection));
            this.filter = new TreeModelFilter(this.store, null) { VisibleFunc = this.VisibleFunc };
            this.tvEntries.AppendColumn(UIResources.gbName, new CellRendererText(), "text", NAME_COL_INDEX);
            this.tvEntries.AppendColumn(UIResources.lblFolder, new CellRendererText(), "text", GROUP_COL_INDEX);
            this.tvEntries.Model = this.filter;
            this.imgHeader.Visible = false;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public Gdk.Pixbuf HeaderImage
        {
            get => this.imgHeader.Pixbuf;
            set
            {
                this.imgHeader.Pixbuf = value;
                this.imgHeader.Visible = value != null;
            }
        }

        public string HeaderTitle
        {
            get => this.lblHeader.Text;
            set
            {
                this.lblHeader.Text = value ?? string.Empty;
                this.Title = value ?? string.Empty;
            }
        }

        public Connection SelectedConnection { get; private set; }

        private string SearchText { get; set; }

        #endregion

        #region Methods

        public void LoadConnectionList(Connection[] connections)
        {
            this.store.Clear();
            this.SelectedConnection = null;

            foreach (Connection connection in (connections ?? Array.Empty<Connection>())
                         .Where(c => c != null)
                         .OrderBy(c => c.Group ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
                         .ThenBy(c => c.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                this.store.AppendValues(connection.Name ?? string.Empty, connection.Group ?? string.Empty, connection);
            }
        }

        private bool VisibleFunc(ITreeModel model, TreeIter iter)
        {
            if (string.IsNullOrEmpty(this.SearchText))
            {
                return true;
            }

            string name = model.GetValue(iter, NAME_COL_INDEX) as string ?? string.Empty;
            string group = model.GetValue(iter, GROUP_COL_INDEX) as string ?? string.Empty;

            return name.ToUpperInvariant().Contains(this.SearchText) || group.ToUpperInvariant().Contains(this.SearchText);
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

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            this.SearchText = this.seSearch.Text.ToUpperInvariant();
            this.filter.Refilter();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SelectedConnection = this.tvEntries.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, OBJECT_COL_INDEX) as Connection
                : null;

            this.btnOk.Sensitive = this.SelectedConnection != null;
        }

        #endregion
    }
}
