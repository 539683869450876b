using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using PasswordManagerAccess.LastPass;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the accounts of a LastPass vault.
    /// </summary>
    public class SelectLastPassEntryWindow : BaseModalDialog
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
        public SelectLastPassEntryWindow(IEnumerable<Account> accounts, string accountName) : this(BuilderHelper.CreateBuilder())
        {
            this.LoadAccounts(accounts);

            if (!string.IsNullOrEmpty(accountName))
                this.Title = accountName;
        }

        public SelectLastPassEntryWindow(CredentialsConnection credentialsConnection) : this(BuilderHelper.CreateBuilder())
        {
            this.LoadAccounts(Enumerable.Empty<Account>());
        }

        private SelectLastPassEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectLastPassEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public Account SelectedAccount => this.GetSelectedItem();
        #endregion

        #region Methods
        private Account GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as Account;
        }

        private void LoadAccounts(IEnumerable<Account> accounts)
        {
            this.storeItems.Clear();

            foreach (var account in (accounts ?? Enumerable.Empty<Account>()).OrderBy(account => account.Name))
                this.storeItems.AppendValues(account.Name, account.Username, account);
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
