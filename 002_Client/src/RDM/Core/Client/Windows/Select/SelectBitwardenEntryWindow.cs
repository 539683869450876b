/*
 * Lets the user pick one Bitwarden account from a tree whose root row holds every account that
 * matches the search. The constructor fires the refresh button's click. OnRefreshVaultEntries
 * fetches the accounts from BitwardenManager into accountList and rebuilds the tree. Search
 * changes rebuild the tree from that cached list without fetching again. Selection changes turn
 * the OK button on or off, and SelectedAccount returns the Account object stored in the selected
 * row.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using PasswordManagerAccess.Bitwarden;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;


namespace Client.Windows.Select
{
    public class SelectBitwardenEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Column layout of storeAccount: display name, icon pixbuf, and the Account object itself.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ACCOUNT = 2;

        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly TreeView treeAccount;
        [Builder.Object] private readonly TreeStore storeAccount;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;

        /// <summary>
        /// Stays null until the first refresh; RefreshTree then shows only the root row.
        /// </summary>
        private List<Account> accountList;

        public SelectBitwardenEntryWindow() : this(BuilderHelper.CreateBuilder())
        {

        }

        public Account SelectedAccount
        {
            get
            {
                if (!treeAccount.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }


                // The root row fills only the name and image columns, so selecting it yields null
                // here and OK stays disabled.
                return model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as Account;
            }
        }

        private SelectBitwardenEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Emitting the click during construction runs the refresh handler, so the dialog opens
            // already populated.
            butRefresh.Click();
        }

        private void RefreshTree()
        {
            storeAccount.Clear();
            // The root row is added even when there are no accounts, so the tree is never fully
            // empty.
            var rootCredentialRow = this.storeAccount.AppendValues(UIResources.gbHome, ImageResources.GroupRootSmall.ToPixbuf());

            if (accountList == null)
            {
                return;
            }


            foreach (var account in accountList)
            {
                // Case-insensitive substring match done by upper-casing both sides; an empty
                // search matches every account, because Contains("") is true.
                if (!account.Name.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty))
                {
                    continue;
                }


                this.storeAccount.AppendValues(rootCredentialRow, account.Name, ImageResources.CredentialDefaultSmall.ToPixbuf(), account);
            }


            treeAccount.ExpandAll();
        }

        private void OnRefreshVaultEntries(object sender, EventArgs args)
        {
            // Materialised once so that search changes can re-filter the list without calling
            // BitwardenManager again.
            accountList = BitwardenManager.GetAccounts().ToList();
            RefreshTree();
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            RefreshTree();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = SelectedAccount != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Double-clicking the root row leaves OK disabled, so nothing is accepted.
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }
    }
}
