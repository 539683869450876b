using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the items of the password list of an entry, in their sort order, and returns the one chosen.
    /// </summary>
    public class SelectPasswordListEntryWindow : BaseModalDialog
    {
        #region Constants

        private const int HOST_COL_INDEX = 0;
        private const int USER_COL_INDEX = 1;
        private const int DESCRIPTION_COL_INDEX = 2;
        private const int OBJECT_COL_INDEX = 3;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly Label lblOwner;
        [Builder.Object] private readonly TreeView tvPasswords;

        #endregion

        #region Constructor

        public SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner) : this(passwords, owner, BuilderHelper.CreateBuilder())
        {
        }

        private SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner, Builder builder) : base(builder.GetRawOwnedObject("SelectPasswordListEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblOwner.Text = owner?.Name ?? string.Empty;
            this.lblOwner.Visible = !string.IsNullOrEmpty(owner?.Name);

            var store = new ListStore(typeof(string), typeof(string), typeof(string), typeof(PasswordListItem));

            foreach (PasswordListItem item in (passwords ?? Array.Empty<PasswordListItem>()).Where(p => p != null).OrderBy(p => p.SortPriority))
            {
                store.AppendValues(item.Host ?? string.Empty, item.User ?? string.Empty, item.Description ?? string.Empty, item);
            }

            this.tvPasswords.AppendColumn(UIResources.gbHost, new CellRendererText(), "text", HOST_COL_INDEX);
            this.tvPasswords.AppendColumn(UIResources.gbUserName, new CellRendererText(), "text", USER_COL_INDEX);
            this.tvPasswords.AppendColumn(UIResources.gbDescription, new CellRendererText(), "text", DESCRIPTION_COL_INDEX);
            this.tvPasswords.Model = store;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public PasswordListItem CurrentItem { get; private set; }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.CurrentItem = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.CurrentItem == null)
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
            this.CurrentItem = this.tvPasswords.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, OBJECT_COL_INDEX) as PasswordListItem
                : null;

            this.btnOk.Sensitive = this.CurrentItem != null;
        }

        #endregion
    }
}
