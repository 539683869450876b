using Client.Helpers;
using Core;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the keyboard layouts of the table given (its "Name" and "LayoutCode" columns) and returns the row chosen; Default answers None.
    /// </summary>
    public class KeyboardSelectionWindow : BaseModalDialog
    {
        #region Constants

        private const int NAME_COL_INDEX = 0;
        private const int CODE_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly SearchEntry seSearch;
        [Builder.Object] private readonly TreeView tvKeyboards;

        private readonly TreeModelFilter filter;

        #endregion

        #region Constructor

        public KeyboardSelectionWindow(DataTable table) : this(table, BuilderHelper.CreateBuilder())
        {
        }

        private KeyboardSelectionWindow(DataTable table, Builder builder) : base(builder.GetRawOwnedObject("KeyboardSelectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var store = new ListStore(typeof(string), typeof(string), typeof(DataRow));

            foreach (DataRow row in table.Rows)
            {
                store.AppendValues(GetText(row, "Name"), GetText(row, "LayoutCode"), row);
            }

            this.filter = new TreeModelFilter(store, null) { VisibleFunc = this.VisibleFunc };
            this.tvKeyboards.AppendColumn(UIResources.gbName, new CellRendererText(), "text", NAME_COL_INDEX);
            this.tvKeyboards.AppendColumn(UIResources.gbLayout, new CellRendererText(), "text", CODE_COL_INDEX);
            this.tvKeyboards.Model = this.filter;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public DataRow Keyboard { get; private set; }

        private string SearchText { get; set; }

        #endregion

        #region Methods

        private static string GetText(DataRow row, string columnName)
        {
            return row.TryGetValue(columnName, out object value) ? Convert.ToString(value) : string.Empty;
        }

        private bool VisibleFunc(ITreeModel model, TreeIter iter)
        {
            if (string.IsNullOrEmpty(this.SearchText))
            {
                return true;
            }

            string name = model.GetValue(iter, NAME_COL_INDEX) as string ?? string.Empty;
            string code = model.GetValue(iter, CODE_COL_INDEX) as string ?? string.Empty;

            return name.ToUpperInvariant().Contains(this.SearchText) || code.ToUpperInvariant().Contains(this.SearchText);
        }

        #endregion

        #region UI Events

        private void OnBtnDefaultClicked(object sender, EventArgs args)
        {
            this.Keyboard = null;
            this.Respond(ResponseType.None);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Keyboard = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.Keyboard == null)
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
            this.Keyboard = this.tvKeyboards.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, OBJECT_COL_INDEX) as DataRow
                : null;

            this.btnOk.Sensitive = this.Keyboard != null;
        }

        #endregion
    }
}
