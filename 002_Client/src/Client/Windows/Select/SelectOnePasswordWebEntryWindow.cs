using System;
using Client.Helpers;
using Gtk;
using PasswordManagerAccess.OnePassword;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the accounts of the 1Password vaults that a session opened.
    /// </summary>
    public class SelectOnePasswordWebEntryWindow : BaseModalDialog
    {
        #region Constants
        private const int MODEL_COLUMN_ITEM = 2;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeItems;
        [Builder.Object] private readonly TreeView treeItems;
        [Builder.Object] private readonly Button butOk;
        #endregion

        #region Constructors
        public SelectOnePasswordWebEntryWindow(VaultInfo[] vaults, Session session) : this(BuilderHelper.CreateBuilder())
        {
            this.storeItems.Clear();
        }

        private SelectOnePasswordWebEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectOnePasswordWebEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public Account SelectedAccount => this.GetSelectedItem();

        public string SelectedVaultID { get; private set; }
        #endregion

        #region Methods
        private Account GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as Account;
        }
        #endregion

        #region UI Events
        private void OnTreeItemsSelectionChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = this.GetSelectedItem() != null;
        }

        private void OnTreeItemsRowActivated(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
                this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
