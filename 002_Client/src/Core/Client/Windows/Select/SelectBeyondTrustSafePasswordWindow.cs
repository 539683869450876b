/*
 * Lets the user pick a BeyondTrust Password Safe account in two steps: first a managed system from
 * the reader, then an account that belongs to that system. Each list is a ListStore behind a
 * TreeModelFilter whose visibility function matches its own search entry. Each row holds a display
 * name in column 0 and the reader's object in column 1. Choosing a system rebuilds the account
 * store, and choosing an account enables OK. The caller reads SelectedSafeAccount after the dialog
 * closes.
 */
using Client.Helpers;
using Client.Views;
using Gtk;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.Select
{
    public class SelectBeyondTrustSafePasswordWindow : BaseModalDialog
    {
        private const int TREE_COLUMN_NAME = 0;
        private const int TREE_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Entry txtSearchAccount;
        [Builder.Object] private readonly Entry txtSearchSystem;
        [Builder.Object] private readonly TreeView treeAccount;
        [Builder.Object] private readonly TreeView treeSystem;
        [Builder.Object] private readonly TreeModelFilter filterAccount;
        [Builder.Object] private readonly TreeModelFilter filterSystem;
        [Builder.Object] private readonly ListStore storeAccount;
        [Builder.Object] private readonly ListStore storeSystem;

        /// <summary>
        /// Source of both lists. The system list is loaded in the constructor and on refresh, and
        /// the account list is loaded on each system selection.
        /// </summary>
        private readonly BeyondTrustPasswordSafeConsoleReader reader;

        public SelectBeyondTrustSafePasswordWindow(BeyondTrustPasswordSafeConsoleReader reader) : this(reader, BuilderHelper.CreateBuilder())
        {

        }

        private SelectBeyondTrustSafePasswordWindow(BeyondTrustPasswordSafeConsoleReader reader, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.reader = reader;

            this.txtSearchAccount.PlaceholderText = UIResources.mnuSearch;
            this.txtSearchSystem.PlaceholderText = UIResources.mnuSearch;

            // Case-insensitive substring match on the account name. An empty search text shows
            // every row because Contains("") is true. Rows whose column 1 is not an account are
            // hidden.
            this.filterAccount.VisibleFunc = delegate (ITreeModel model, TreeIter iter)
            {
                if (!(model.GetValue(iter, 1) is BeyondTrustPasswordSafeConsoleAccount account))
                    return false;
                
                return account.Account.ToLower().Contains(this.txtSearchAccount.Text.ToLower());
            };

            this.filterSystem.VisibleFunc = delegate (ITreeModel model, TreeIter iter)
            {
                if (!(model.GetValue(iter, 1) is BeyondTrustPasswordSafeConsoleManagedSystem system))
                    return false;

                return system.SystemName.ToLower().Contains(this.txtSearchSystem.Text.ToLower());
            };

            // Only systems are loaded at first; the account list stays empty until a system is
            // selected.
            this.BuildSystemList();
        }

        /// <summary>
        /// Reads column 1 of the selected row through the filter model. Returns null when nothing
        /// is selected or the value is not an account.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleAccount SelectedSafeAccount
        {
            get
            {
                if (!this.treeAccount.Selection.GetSelected(out var model, out var iter))
                    return null;

                return model.GetValue(iter, 1) as BeyondTrustPasswordSafeConsoleAccount;
            }
        }

        private BeyondTrustPasswordSafeConsoleManagedSystem SelectedSystem
        {
            get
            {
                if (!this.treeSystem.Selection.GetSelected(out var model, out var iter))
                    return null;

                return model.GetValue(iter, 1) as BeyondTrustPasswordSafeConsoleManagedSystem;
            }
        }

        /// <summary>
        /// Clears first so that a system change never keeps the previous system's accounts, then
        /// stops with an empty list when no system is selected. Accounts match on exact SystemName
        /// equality: a system named "SRV1" keeps only accounts whose System is "SRV1".
        /// </summary>
        private void BuildAccountList()
        {
            storeAccount.Clear();

            if (this.SelectedSystem is null)
                return;

            var accounts = this.reader.GetManagedAccounts().Where(s => s.System == this.SelectedSystem.SystemName).ToArray();

            foreach (var account in accounts)
            {
                this.storeAccount.AppendValues(account.Account, account); 
            }

            // Applies the current account search text to the newly added rows.
            this.filterAccount.Refilter();
        }

        private void BuildSystemList()
        {
            this.storeSystem.Clear();

            var systems = this.reader.GetManagedSystems(false).ToArray();

            foreach (var system in systems)
            {
                this.storeSystem.AppendValues(system.SystemName, system);
            }

            this.filterSystem.Refilter();
        }

        private void OnRefreshSystem(object sender, System.EventArgs args)
        {
            this.BuildSystemList();
        }

        private void OnSearchAccountChange(object sender, System.EventArgs args)
        {
            this.filterAccount.Refilter();
        }

        private void OnSearchSystemChange(object sender, System.EventArgs args)
        {
            this.filterSystem.Refilter();
        }

        /// <summary>
        /// OK stays disabled until a real account row is selected, so SelectedSafeAccount is not
        /// null when OK is pressed.
        /// </summary>
        private void OnSelectedAccountChanged()
        {
            this.butOk.Sensitive = this.SelectedSafeAccount is not null;
        }

        private void OnSelectedSystemChanged()
        {
            this.BuildAccountList();
        }

        /// <summary>
        /// Activating a row acts like OK, but only while OK is enabled.
        /// </summary>
        private void OnSelectAccount(object sender, Gtk.RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
                this.butOk.Click();
        }
    }
}
