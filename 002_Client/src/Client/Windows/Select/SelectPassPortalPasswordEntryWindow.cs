using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the passwords of a Passportal account.
    /// </summary>
    public class SelectPassPortalPasswordEntryWindow : BaseModalDialog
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
        public SelectPassPortalPasswordEntryWindow(string url, string username, string password, string passphrase, PassPortalRequestUserResult requestUserResult)
            : this(BuilderHelper.CreateBuilder())
        {
            this.storeItems.Clear();
        }

        private SelectPassPortalPasswordEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectPassPortalPasswordEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public PassPortalPassword SelectedPassword => this.GetSelectedItem();
        #endregion

        #region Methods
        private PassPortalPassword GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as PassPortalPassword;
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
