using Client.Helpers;
using Core;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the displays of the table given, one column per column of the table, and returns the row chosen.
    /// </summary>
    public class DisplaySelectionWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly TreeView tvDisplays;

        private readonly int objectColumnIndex;

        #endregion

        #region Constructor

        public DisplaySelectionWindow(DataTable table) : this(table, BuilderHelper.CreateBuilder())
        {
        }

        private DisplaySelectionWindow(DataTable table, Builder builder) : base(builder.GetRawOwnedObject("DisplaySelectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            int columnCount = table.Columns.Count;
            this.objectColumnIndex = columnCount;

            var store = new ListStore(Enumerable.Repeat(typeof(string), columnCount).Concat(new[] { typeof(DataRow) }).ToArray());

            for (int i = 0; i < columnCount; i++)
            {
                this.tvDisplays.AppendColumn(table.Columns[i].ColumnName, new CellRendererText(), "text", i);
            }

            foreach (DataRow row in table.Rows)
            {
                object[] values = table.Columns.Select(c => (object)(row.TryGetValue(c.ColumnName, out object value) ? Convert.ToString(value) : string.Empty))
                    .Concat(new object[] { row })
                    .ToArray();
                store.AppendValues(values);
            }

            this.tvDisplays.Model = store;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public DataRow SelectedDisplay { get; private set; }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.SelectedDisplay = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.SelectedDisplay == null)
            {
                return;
            }

            this.Respond(ResponseType.Apply);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SelectedDisplay = this.tvDisplays.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, this.objectColumnIndex) as DataRow
                : null;

            this.btnOk.Sensitive = this.SelectedDisplay != null;
        }

        #endregion
    }
}
