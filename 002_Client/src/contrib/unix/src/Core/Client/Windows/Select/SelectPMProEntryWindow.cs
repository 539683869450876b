/*
 * Lets the user pick one PMPro account from a two-level tree of resources and their accounts, then
 * exposes the chosen IDs and names through string properties. Construction binds the builder
 * objects, fills the filter-mode combo and emits the refresh button's click, which reloads the
 * tree. LoadItemsInTreeView asks PMProManager for the resources, then for each resource's
 * accounts, using the URL from PMProWebUrlWithPort and the connection's token. A TreeModelFilter
 * sits over entryStore and calls FilterTypeFilter for each row, reading the search text and the
 * mode last stored by OnFilterTypeChanged. Resource rows hold null in the value column, so only
 * account rows count as a selection and enable OK.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Helpers;
using Client.Windows;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    public class SelectPMProEntryWindow : BaseModalDialog
    {
        #region Model accessors

        /// <summary>
        /// Payload stored on account rows: the account's ID and name plus its parent resource's ID
        /// and name, copied in while the tree is built.
        /// </summary>
        private class PMProCredentialInfo
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public string ResourcesID { get; set; }
            public string ResourcesName { get; set; }
        }

        /// <summary>
        /// Store columns: 0 holds the display text, 1 the icon and 2 the PMProCredentialInfo, which
        /// is null on resource rows.
        /// </summary>
        private const int PMPROENTRY_NAME_COLUMN = 0;
        private const int PMPROENTRY_VALUE_COLUMN = 2;

        /// <summary>
        /// Column of the filter-mode combo's model that holds the enum value read back in
        /// OnFilterTypeChanged.
        /// </summary>
        private const int FILTERMODE_VALUE_COLUMN = 1;

        #endregion

        #region Window Components

        [Builder.Object]
        private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRefresh;
        [Builder.Object]
        private readonly ComboBox cbFilterType;
        [Builder.Object]
        private readonly Label lblTitle;
        [Builder.Object]
        private readonly SearchEntry txtSearch;

        [Builder.Object]
        private readonly TreeStore entryStore;

        [Builder.Object]
        private readonly TreeModelFilter filterStore;

        [Builder.Object]
        private readonly TreeView treeVault;

        #endregion

        #region Private fields

        /// <summary>
        /// Supplies the PMPro URL, port and token; reading PMProWebUrlWithPort can overwrite its
        /// PMProWebUrl.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Business.CredentialsConnection Connection;
        /// <summary>
        /// Mode tested by FilterTypeFilter. Only OnFilterTypeChanged assigns it, so until that
        /// handler runs it keeps the enum's default value.
        /// </summary>
        private Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode currentFilterMode;

        #endregion

        #region Constructors

        public SelectPMProEntryWindow(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection) : this(connection, BuilderHelper.CreateBuilder())
        { }

        private SelectPMProEntryWindow(Daldevel.RemoteDesktopManager.Business.CredentialsConnection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Binds the [Builder.Object] fields and connects the handlers. Every later step in
            // this constructor, including the click below, depends on these fields being set.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            Connection = connection;

            EnumHelper.PopulateLocalized<Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode>(cbFilterType, (mode => mode == Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode.Name));

            // Installed before the first load so the initial tree is filtered the same way as
            // every later refresh.
            filterStore.VisibleFunc = FilterTypeFilter;

            // Emits the clicked signal so the connected refresh handler fills the tree while the
            // dialog is still being built.
            butRefresh.Click();
        }

        #endregion

        #region Events

        private void OnRefreshEntries(object sender, System.EventArgs args)
        {
            Daldevel.RemoteDesktopManager.Managers.UIManager.ShowWaitProgress(Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectingToPasswordManagerPro + "...");

            // Clearing the search text first means a refreshed tree is not hidden by an old
            // search.
            txtSearch.Text = string.Empty;
            entryStore.Clear();

            LoadItemsInTreeView();

            // New rows must be re-tested against the current mode and search text, and ExpandAll
            // then shows every visible account.
            filterStore.Refilter();
            treeVault.ExpandAll();

            Daldevel.RemoteDesktopManager.Managers.UIManager.HideWaitProgress();
        }

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            // Each change to the text re-tests every row through FilterTypeFilter.
            filterStore.Refilter();
            treeVault.ExpandAll();
        }

        private void OnSelectionChanged(object sender, System.EventArgs args)
        {
            // The selection is null for resource rows, so OK is enabled only while an account row
            // is selected.
            butOk.Sensitive = SelectedPMCredential != null;
        }

        private void OnFilterTypeChanged(object sender, System.EventArgs args)
        {
            // Only stores the mode; rows are re-tested at the next Refilter, which runs on a
            // search change or a refresh.
            if (cbFilterType.GetActiveIter(out var iter))
                currentFilterMode = (Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode)cbFilterType.Model.GetValue(iter, FILTERMODE_VALUE_COLUMN);
        }

        private void OnExpendAll(object sender, System.EventArgs args)
        {
            treeVault.ExpandAll();
        }

        private void OnCollapseAll(object sender, System.EventArgs args)
        {
            treeVault.CollapseAll();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            // Activating a row confirms the dialog, but only when the selection has already
            // enabled OK.
            if (butOk.Sensitive)
                butOk.Click();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each of these accessors returns an empty string rather than null when no account row is
        /// selected.
        /// </summary>
        public string ResourceName => SelectedPMCredential?.ResourcesName ?? string.Empty;

        public string ResourceID => SelectedPMCredential?.ResourcesID ?? string.Empty;

        public string AccountName => SelectedPMCredential?.AccountName ?? string.Empty;

        public string AccountID => SelectedPMCredential?.AccountID ?? string.Empty;

        #endregion

        #region Private Properties

        private PMProCredentialInfo SelectedPMCredential
        {
            get
            {
                if (!treeVault.Selection.GetSelected(out var model, out var iter))
                    return null;

                // The as cast yields null for resource rows, whose value column was stored as
                // null.
                return model.GetValue(iter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;
            }
        }

        /// <summary>
        /// Builds the URL handed to PMProManager. The property is evaluated on every read, so any
        /// name resolution runs again for each request in LoadItemsInTreeView.
        /// </summary>
        private string PMProWebUrlWithPort
        {
            get
            {
                if (!OptionManager.Options.ResolvePMProURLIntoIPAddress)
                {
                    return Daldevel.Utils.StringUtils.AddPortToURL(Connection.PMProWebUrl, Connection.PMProPort);
                }
                else
                {
                    try
                    {
                        var managedUrl = new System.Uri(Connection.PMProWebUrl);
                        if (PingManager.GetResolvedConnetionIPAddress(managedUrl.Host, out System.Net.IPAddress ipAddress))
                        {
                            // Writes the resolved address back into Connection, so the change
                            // outlives this property and later reads see the address rather than
                            // the name. Replace swaps every occurrence of the host text in the
                            // URL.
                            Connection.PMProWebUrl = Connection.PMProWebUrl.Replace(managedUrl.Host, ipAddress.ToString());
                        }
                    }
                    catch (System.Exception ex)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                        LogManager.LogSilentError(ex);
                        // Any failure while parsing or resolving is shown and logged, and yields
                        // an empty URL, which is then passed to PMProManager unchanged.
                        return string.Empty;
                    }

                    return Daldevel.Utils.StringUtils.AddPortToURL(Connection.PMProWebUrl, Connection.PMProPort);
                }
            }
        }

        #endregion

        #region Private Methods

        private void LoadItemsInTreeView()
        {
            // Called after the store is cleared. Each resource becomes a top-level row with its
            // name, a folder icon and a null value, and each of its accounts becomes a child row.
            Daldevel.RemoteDesktopManager.Kernel.UIService.ShowWaitProgress(string.Empty);
            var resources = PMProManager.GetResources(PMProWebUrlWithPort, Connection.PMProAuthToken);


            // With no resources the store stays empty and the wait indicator is hidden before
            // returning.
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(resources))
            {
                UIManager.HideWaitProgress();
                return;
            }

            foreach (var resource in resources)
            {
                TreeIter rootNode = entryStore.AppendValues(resource.Value, ImageResources.NavAllSmall.ToPixbuf(), null);

                // Makes one account request per resource.
                var accounts = PMProManager.GetAccounts(PMProWebUrlWithPort, resource.Key, Connection.PMProAuthToken);
                foreach (var account in accounts)
                {
                    var entry = new PMProCredentialInfo
                    {
                        ResourcesID = resource.Key,
                        ResourcesName = resource.Value,
                        AccountID = account.Key,
                        AccountName = account.Value,
                    };

                    entryStore.AppendValues(rootNode, entry.AccountName, ImageResources.CredentialPMProSmall.ToPixbuf(), entry);
                }
            }

            UIManager.HideWaitProgress();
        }

        #endregion

        #region Private Method

        // Returns true if an entry could potentially match the search criteria.
        bool FilterTypeFilter(ITreeModel model, TreeIter iter)
        {
            // Rows start visible, so any mode not listed in the switch shows every row.
            bool result = true;
            var currentEntryType = model.GetValue(iter, PMPROENTRY_VALUE_COLUMN) as PMProCredentialInfo;

            // Case-insensitive substring test on the row text using ToUpper. An empty search
            // matches every row whose text is a string, and a row whose text is not a string
            // counts as no match.
            bool matchesFilter = (model.GetValue(iter, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;

            switch (currentFilterMode)
            {
                // Name and UserName behave alike: resource rows always stay and account rows stay
                // only when they match. Example: searching "db" with resource "DB-Prod" holding
                // account "root" shows DB-Prod with no children.
                case Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode.Name:
                case Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode.UserName:
                    result = matchesFilter || currentEntryType == null;
                    break;

                // Account rows always pass and resource rows pass only on a match. Because the
                // filter hides the children of hidden parents, this shows matching resources with
                // all of their accounts; in the example both DB-Prod and root show.
                case Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode.Descend:
                    result = matchesFilter || currentEntryType != null;
                    break;

                // A row with children shows if it or any direct child matches, and grandchildren
                // are not examined. A leaf shows only on its own match, so in the example DB-Prod
                // shows but root does not.
                case Daldevel.RemoteDesktopManager.PasswordManagerProFilterMode.Recursive:
                    {
                        //recursive search in children
                        if (!model.IterHasChild(iter))
                        {
                            result = matchesFilter;
                        }
                        else
                        {
                            bool deepMatchesFilter = false;

                            // Stops at the first matching child.
                            for (int i = 0; i < model.IterNChildren(iter); i++)
                            {
                                if (model.IterNthChild(out var childIter, iter, i))
                                {
                                    deepMatchesFilter = (model.GetValue(childIter, PMPROENTRY_NAME_COLUMN) as string)?.ToUpper().Contains(txtSearch.Text.ToUpper()) ?? false;
                                    if (deepMatchesFilter)
                                        break;
                                }
                            }

                            result = deepMatchesFilter || matchesFilter;
                        }
                    }
                    break;

                default:
                    break;
            }

            return result;
        }

        #endregion
    }
}
