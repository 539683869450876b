/*
 * Lets the user pick one account from a flat list loaded through UIService.ShowTrueKeyUI for the
 * connection's credentials. Loading starts when the dialog is shown: OnShown clicks the refresh
 * button. The refresh handler checks the credentials, copies the returned vault accounts into the
 * accounts list and rebuilds the list store from that list, filtered by the search text.
 */
using System;
using System.Collections.Generic;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Helpers;
using PasswordManagerAccess.TrueKey;

namespace Client.Windows.Select
{
    public class SelectTrueKeyEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Row columns: the name, URL and note, then the Account itself, which SelectedAccount
        /// reads back.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_URL = 1;
        private const int MODEL_COLUMN_NOTE = 2;
        private const int MODEL_COLUMN_ACCOUNT = 3;

        #region Window Components

		[Builder.Object]
		private readonly SearchEntry txtSearch;

		[Builder.Object]
		private readonly TreeView listAccount;

		[Builder.Object]
		private readonly ListStore storeAccount;

		[Builder.Object]
		private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRefresh;

        #endregion

        #region Private fields

        private readonly CredentialsConnection connection;
        /// <summary>
        /// Created once and refilled in place by each refresh that is not cancelled; RefreshTree
        /// only reads it.
        /// </summary>
        private readonly List<Account> accounts;

        #endregion

        #region Constructors

        public SelectTrueKeyEntryWindow(CredentialsConnection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder())
        { }

        private SelectTrueKeyEntryWindow(CredentialsConnection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            connection = credentialsConnection;

            accounts = new List<Account>();

        }

        #endregion

        #region Public properties

        public Account SelectedAccount
        {
            get
            {
                if (!listAccount.Selection.GetSelected(out var model, out var iter))
                    return null;

                // Every row stores an Account in this column, so the direct cast holds for any
                // selected row.
                return (Account)model.GetValue(iter, MODEL_COLUMN_ACCOUNT);
            }
        }

        #endregion

        #region Private Method

        private void RefreshTree()
        {
            if (accounts == null) return;

            storeAccount.Clear();

            foreach (var account in accounts)
            {
                // Case-insensitive match on the account name; with a null search field every
                // account is listed.
                if (account.Name.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty))
                    storeAccount.AppendValues(account.Name, account.Url, account.Note, account);
            }

            listAccount.ExpandAll();
        }

        #endregion

        #region Events

        private void OnShown(object sender, EventArgs args)
        {
            butRefresh.Click();
        }

        private void OnRefreshVaultEntries(object sender, EventArgs args)
        {
            // A missing email or password stops here with an error, before any vault request is
            // made.
            if (string.IsNullOrEmpty(connection.TrueKeyEmail) || string.IsNullOrEmpty(connection.TrueKeyPassword))
            {
                UIService.ShowErrorMessage(MsgResources.TheCredentialsAreInvalid);
                return;
            }

            var result = UIService.ShowTrueKeyUI(connection);

            // A cancelled prompt returns before the list is cleared, so the accounts from the
            // previous load remain.
            if (result.Canceled)
                return;

            accounts.Clear();
            // The list is emptied before this check, so a result without accounts leaves it empty
            // and returns without rebuilding the store.
            if (result.Vault?.Accounts == null)
                return;

            accounts.AddRange(result.Vault.Accounts);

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
            if (butOk.Sensitive)
                butOk.Click();
        }

        #endregion
    }
}
