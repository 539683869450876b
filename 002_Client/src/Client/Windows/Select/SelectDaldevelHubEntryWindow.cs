using System;
using Client.Helpers;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using Daldevel.Hub.Clients;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the entries of a Hub vault.
    /// </summary>
    public class SelectDaldevelHubEntryWindow : BaseModalDialog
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
        public SelectDaldevelHubEntryWindow(string server, string username, Vault vault) : this(BuilderHelper.CreateBuilder())
        {
            this.Title = vault?.Name ?? server;
            this.storeItems.Clear();
        }

        private SelectDaldevelHubEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectDaldevelHubEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public Connection SelectedEntry => this.GetSelectedItem();
        #endregion

        #region Methods
        private Connection GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as Connection;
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
