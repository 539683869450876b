/*
 * Lets the user pick one account from a flat list read through ZohoVaultService, using the
 * username, password and passphrase given to the constructor. The constructor replaces null
 * arguments with empty strings and clicks the refresh button. The refresh handler initializes the
 * vault, caches its accounts in zohoVaultEntries and calls RefreshTree, which rebuilds the store
 * from that cache filtered by the search text.
 */
using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using PasswordManagerAccess.ZohoVault;

namespace Client.Windows.Select
{
    public class SelectZohoVaultEntryWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        /// <summary>
        /// Column 2 holds the Account that SelectedAccount casts back; every row has one.
        /// </summary>
        private const int MODEL_COLUMN_ACCOUNT = 2;

        #region Window Components

		[Builder.Object]
		private readonly SearchEntry txtSearch;

		[Builder.Object]
		private readonly TreeView treeVault;

		[Builder.Object]
		private readonly TreeStore storeVault;

		[Builder.Object]
		private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRefresh;

        #endregion

        #region Private fields

        private readonly string username;
        private readonly string password;
        private readonly string passphrase;
        /// <summary>
        /// Null before the first successful load and after a failed one.
        /// </summary>
        private Account[] zohoVaultEntries;

        #endregion

        #region Constructors

        public SelectZohoVaultEntryWindow(string userName, string password, string passphrase) : this(userName, password, passphrase, BuilderHelper.CreateBuilder())
        { }

        private SelectZohoVaultEntryWindow(string userName, string password, string passphrase, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Null arguments become empty strings, so InitializeVault never receives null for
            // these three values.
            this.username = userName ?? string.Empty;
            this.password = password ?? string.Empty;
            this.passphrase = passphrase ?? string.Empty;

            butRefresh.Click();
        }

        #endregion

        #region Public Properties

        public Account SelectedAccount
        {
            get
            {
                if (!treeVault.Selection.GetSelected(out var model, out var iter))
                    return null;

                return (Account) model.GetValue(iter, MODEL_COLUMN_ACCOUNT);
            }
        }

        #endregion

        #region Private Methods

        private void RefreshTree()
        {
            // With no cache the store is not cleared, so rows from an earlier load stay visible.
            if (zohoVaultEntries == null)
                return;

            storeVault.Clear();

            foreach (var account in zohoVaultEntries)
            {
                // Case-insensitive name match; a null search field lets every account through.
                if (account.Name.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty))
                    storeVault.AppendValues(account.Name, ImageResources.CredentialDefaultSmall.ToPixbuf(), account);
            }

            treeVault.ExpandAll();
        }

        private void OnRefreshVaultEntries(object sender, EventArgs args)
        {
            try
            {
                // When initialization returns false, the cache keeps its previous value.
                if (ZohoVaultService.InitializeVault(username, password, passphrase))
                    zohoVaultEntries = ZohoVaultService.GetAccounts();
            }
            catch (Exception ex)
            {
                // Any exception is only logged at debug level and clears the cache, so RefreshTree
                // then leaves the store as it was.
                LogManager.LogDebug(ex);
                zohoVaultEntries = null;
            }

            RefreshTree();
        }

        #endregion

        #region Events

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
            if (butOk.Sensitive)
                butOk.Click();
        }

        #endregion
    }
}
