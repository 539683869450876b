/*
 * Lets the user choose one SolroTiark account by first picking a safe from a combo box and then an
 * account from a searchable list. The constructor installs the filter function, stores url,
 * virtualAppName and token, fills the safe combo and makes the first safe active. OnSafeChange
 * reloads that safe's accounts through SolroTiarkManager.GetAccounts, and the search entry only
 * refilters the loaded rows. SelectedAccount is read live from the tree selection, so it reflects
 * whatever row is selected when the caller reads it.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Support.Gtk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;

namespace Client.Windows.Select
{
    public class SelectSolroTiarkAccountWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Store column layout: image, username, address and the account object; filtering and
        /// selection read the account from column 3.
        /// </summary>
        private const int TREE_COLUMN_IMAGE = 0;
        private const int TREE_COLUMN_USERNAME = 1;
        private const int TREE_COLUMN_ADDRESS = 2;
        private const int TREE_COLUMN_ACCOUNT = 3;

        private const int COMBOBOX_COLUMN_NAME = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly TreeView treeAccount;
        [Builder.Object] private readonly TreeModelFilter filterAccount;
        [Builder.Object] private readonly ListStore storeAccount;
        [Builder.Object] private readonly ComboBox cbSafes;
        [Builder.Object] private readonly ListStore storeSafes;

        private readonly string url;
        private readonly string virtualAppName;
        private readonly string token;

        #endregion

        #region Constructors

        public SelectSolroTiarkAccountWindow(SolroTiarkSafe[] safes, string url, string virtualAppName, string token) : this(safes, url, virtualAppName, token, BuilderHelper.CreateBuilder())
        {
        }

        private SelectSolroTiarkAccountWindow(SolroTiarkSafe[] safes, string url, string virtualAppName, string token, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Case-insensitive substring match of the search text against the account's name,
            // address or username; rows without an account object are hidden. An empty search
            // matches every account, since any string contains the empty string.
            filterAccount.VisibleFunc = (model, iter) =>
            {
                if (!(model.GetValue(iter, 3) is SolroTiarkAccountV10 acc))
                {
                    return false;
                }

                return acc.Name.ToLower().Contains(txtSearch.Text.ToLower()) || acc.Address.ToLower().Contains(txtSearch.Text.ToLower()) || acc.Username.ToLower().Contains(txtSearch.Text.ToLower());
            };
            this.url = url;
            this.virtualAppName = virtualAppName;
            this.token = token;
            foreach (SolroTiarkSafe safe in safes)
            {
                storeSafes.AppendValues(safe.SafeName, safe);
            }

            cbSafes.Active = 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns null when nothing is selected or the row holds no account. The selection's model
        /// is the filter, whose column 3 maps to the store's account.
        /// </summary>
        public SolroTiarkAccountV10 SelectedAccount
        {
            get
            {
                if (!treeAccount.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, 3) as SolroTiarkAccountV10;
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Clears the account list first, so an early return never leaves the previous safe's
        /// accounts showing. A null result from GetAccounts is treated as an empty list, and each
        /// call fetches the chosen safe's accounts again.
        /// </summary>
        private void OnSafeChange(object sender, EventArgs args)
        {
            storeAccount.Clear();

            if (!cbSafes.GetActiveIter(out var iter))
            {
                return;
            }

            if (!(storeSafes.GetValue(iter, COMBOBOX_COLUMN_VALUE) is SolroTiarkSafe safe))
            {
                return;
            }

            foreach (SolroTiarkAccountV10 account in SolroTiarkManager.GetAccounts(url, virtualAppName, token, safe.SafeName) ?? new List<SolroTiarkAccountV10>())
            {
                storeAccount.AppendValues(ImageResources.CredentialSolroTiarkSmall.ToPixbuf(), account.Username, account.Address, account);
            }

            // Applies the current search text to the newly loaded rows.
            filterAccount.Refilter();
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            butOk.Sensitive = SelectedAccount != null;
        }

        private void OnSearchChange(object sender, EventArgs args)
        {
            filterAccount.Refilter();
        }

        #endregion

        #region Events

        /// <summary>
        /// Row activation acts like pressing Ok, but only when Ok is enabled, that is, when the
        /// selected row holds an account.
        /// </summary>
        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
            {
                butOk.Click();
            }
        }

        #endregion
    }
}
