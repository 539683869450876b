/*
 * Lets the user pick one Keeper vault record as credentials, shown as a folder tree that mirrors
 * the vault and can be filtered by title. The constructor stores the login details and calls
 * RefreshList. RefreshList fetches the vault and records through KeeperManager.GetAccounts, which
 * on success overwrites the vault and records passed in, and then builds the tree. BuildTree turns
 * folders and filtered records into a KeeperNode hierarchy and copies it into the TreeStore; every
 * search change goes through the SearchString setter and rebuilds it. Ok or a row activation
 * stores the chosen record in KeeperRecordCredentials, but only when the selected node matches a
 * record.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Support.Gtk;
using Gtk;
using KeeperSecurity.Vault;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;
using KeeperRecord = Daldevel.RemoteDesktopManager.Business.KeeperRecord;
using LoginType = Daldevel.RemoteDesktopManager.KeeperLoginType;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Windows.Select
{
    public class SelectKeeperCredentialsWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] Button butClear;
        [Builder.Object] Button butOk;
        [Builder.Object] Button butCollapseAll;
        [Builder.Object] Button butExpandAll;
        [Builder.Object] Entry txtSearch;
        [Builder.Object] Image imgHeader;
        [Builder.Object] Label lblHeader;
        [Builder.Object] TreeView tvCredTree;
        [Builder.Object] TreeStore tsCredentials;

        private readonly string email;
        private readonly LoginType loginType;
        private readonly string password;

        /// <summary>
        /// Flat array of the vault's folders, filled by RefreshList; LoadFolderNode links them into
        /// a hierarchy through ParentUid.
        /// </summary>
        private FolderNode[] folders;
        private KeeperRecord[] records;
        private string searchString;
        /// <summary>
        /// Path of the root row, reset by each BuildTree; RefreshList expands to it and selects it
        /// after building.
        /// </summary>
        private TreePath selectedCredPath;
        private VaultOnline vault;

        #endregion

        #region Constructors

        public SelectKeeperCredentialsWindow(VaultOnline vault, KeeperRecord[] records, LoginType loginType, string email, string password) : this(vault, records, loginType, email, password, BuilderHelper.CreateBuilder())
        {
        }

        private SelectKeeperCredentialsWindow(VaultOnline vault, KeeperRecord[] records, LoginType loginType, string email, string password, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.vault = vault;
            this.records = records;
            this.loginType = loginType;
            this.password = password;
            this.email = email;
            lblHeader.Text = Daldevel.RemoteDesktopManager.Properties.BusinessResources.CredentialResolverConnectionType_KeeperEnterprise;
            RefreshList();
        }

        #endregion

        #region Properties

        public KeeperRecord KeeperRecordCredentials
        {
            get;
            set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Case-insensitive substring match on record titles; for example, the search "web" keeps
        /// "Web Portal" and "Old Website". With an empty search it returns a copy of all records,
        /// so callers always get a new array.
        /// </summary>
        private KeeperRecord[] FilterListBySearchResult()
        {
            if (!String.IsNullOrEmpty(SearchString))
            {
                List<KeeperRecord> resultList = new List<KeeperRecord>();
                foreach (KeeperRecord record in records)
                {
                    if (record.Title.ToLower().Contains(SearchString.ToLower()))
                    {
                        resultList.Add(record);
                    }
                }

                return resultList.ToArray();
            }

            return records.ToArray();
        }

        /// <summary>
        /// Recursively attaches, depth first, the subfolders whose ParentUid matches
        /// parentNode.Uid, then the records whose folder UID equals it. AreMatchingIDs treats null
        /// and empty as equal, so top-level folders with no parent UID attach under a root whose
        /// Uid is null or empty. Folders without a FolderUid are skipped. When folders was never
        /// loaded, nothing is added, not even records.
        /// </summary>
        private void LoadFolderNode(KeeperNode parentNode, KeeperRecord[] records)
        {
            if (folders == null)
            {
                return;
            }

            string parentID = parentNode.Uid;
            foreach (FolderNode folder in folders.Where(x => AreMatchingIDs(x.ParentUid, parentID) && !string.IsNullOrEmpty(x.FolderUid)))
            {
                KeeperNode node = new KeeperNode(folder);
                LoadFolderNode(node, records);
                parentNode.AddChildren(node);
            }

            foreach (KeeperRecord record in records.Where(r => r.Folder.FolderUid == parentNode.Uid))
            {
                KeeperNode node = new KeeperNode(record);
                parentNode.AddChildren(node);
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Closes with Ok only if the selection resolves to a record; when a folder is selected the
        /// dialog stays open.
        /// </summary>
        private void SelectAndClose(object sender, EventArgs e)
        {
            if (SelectKeeperRecord())
            {
                Respond(ResponseType.Ok);
                Hide();
            }
        }

        /// <summary>
        /// Row activation reuses the button path, so both ways of choosing apply the same record
        /// check.
        /// </summary>
        private void SelectAndClose(object sender, RowActivatedArgs e)
        {
            SelectAndClose(sender, EventArgs.Empty);
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            SearchString = txtSearch.Text;
        }

        /// <summary>
        /// Column 1 of the store holds the KeeperNode itself and column 0 its display name. A node
        /// counts as a choice only if some record in records shares its Uid.
        /// </summary>
        private bool SelectKeeperRecord()
        {
            tvCredTree.Selection.GetSelected(out var model, out var iter);
            KeeperNode node = (KeeperNode)model.GetValue(iter, 1);

            var record = records.FirstOrDefault(k => k.Uid == node.Uid);
            if (record == null)
            {
                return false;
            }

            KeeperRecordCredentials = record;
            return true;
        }

        /// <summary>
        /// Any failure while fetching is logged and swallowed. The tree is then built from whatever
        /// records the window already holds, and the error message appears only when records is
        /// null. After BuildTree, selectedCredPath points at the root row, so the root is expanded
        /// and selected.
        /// </summary>
        private void RefreshList()
        {
            try
            {
                (vault, records) = KeeperManager.GetAccounts(loginType, email, password);
                folders = vault.Folders.ToArray();
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false, true);
            }

            if (records != null)
            {
                BuildTree();
                tvCredTree.ExpandToPath(selectedCredPath);
                tvCredTree.Selection.SelectPath(selectedCredPath);
            }
            else
            {
                UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
            }
        }

        /// <summary>
        /// Enables Ok only when the selected node maps to a record; the null-conditional keeps a
        /// value that is not a KeeperNode from throwing. When no row is selected, the button keeps
        /// its previous state.
        /// </summary>
        private void SelectedNodeChanged(object sender, EventArgs args)
        {
            if (tvCredTree.Selection.CountSelectedRows() > 0)
            {
                tvCredTree.Selection.GetSelected(out var model, out var iter);
                var node = model.GetValue(iter, 1) as KeeperNode;
                var res = records.FirstOrDefault(k => k.Uid == node?.Uid);
                butOk.Sensitive = res != null;
            }
        }

        /// <summary>
        /// Example: (null, "") matches, ("a", "a") matches, ("a", null) does not.
        /// </summary>
        private bool AreMatchingIDs(string id1, string id2)
        {
            return String.Equals(id1, id2) || (String.IsNullOrEmpty(id1) && String.IsNullOrEmpty(id2));
        }

        /// <summary>
        /// Rebuilds everything on each call: a fresh node hierarchy from vault.RootFolder, a
        /// cleared store, then the root row and its descendants. Expansion and selection are lost;
        /// only RefreshList restores them, and only to the root.
        /// </summary>
        private void BuildTree()
        {
            KeeperRecord[] filteredRecords = FilterListBySearchResult();

            KeeperNode rootNode = new KeeperNode(vault.RootFolder);
            LoadFolderNode(rootNode, filteredRecords);

            tsCredentials.Clear();
            TreeIter rootIter = tsCredentials.AppendValues(rootNode.Name, rootNode);
            this.selectedCredPath = tsCredentials.GetPath(rootIter);

            AddChildNodes(rootNode.Children, rootIter);
        }

        /// <summary>
        /// Writes nodes depth first under parentIter, using the same two columns as the root row:
        /// name, then node.
        /// </summary>
        private void AddChildNodes(KeeperNode[] children, TreeIter parentIter)
        {
            foreach (KeeperNode child in children)
            {
                var childIter = tsCredentials.AppendValues(parentIter, child.Name, child);
                if (child.Children.Length > 0)
                {
                    AddChildNodes(child.Children, childIter);
                }
            }
        }

        public void Cancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        #endregion

        #region C# Properties

        /// <summary>
        /// The setter rebuilds the tree at once, so assigning SearchString is what applies the
        /// filter.
        /// </summary>
        private string SearchString
        {
            get
            {
                return searchString;
            }

            set
            {
                searchString = value;
                BuildTree();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// One handler serves both buttons. It compares the sender's widget name with butExpandAll,
        /// and any other sender, including one that is not a Widget, collapses the tree.
        /// </summary>
        private void OnCollapseExpandAll(object sender, EventArgs args)
        {
            if (sender is Widget button && button.Name == this.butExpandAll.Name)
            {
                this.tvCredTree.ExpandAll();
            }
            else
            {
                this.tvCredTree.CollapseAll();
            }
        }

        #endregion

        #region Nested type: KeeperNode

        /// <summary>
        /// Tree node wrapping either a vault record or a folder. The constructor used decides
        /// isFolder, and Uid comes from the record UID or the folder UID.
        /// </summary>
        private class KeeperNode
        {
            #region Variables

            private readonly bool isFolder;
            private readonly string name;

            private readonly List<KeeperNode> children = new List<KeeperNode>();

            #endregion

            #region Constructors

            public KeeperNode(KeeperRecord record)
            {
                this.Record = record;
                name = record.Title;
                this.Uid = record.Uid;
                isFolder = false;
            }

            public KeeperNode(FolderNode folder)
            {
                this.Folder = folder;
                // Shared folders get the shared-label resource appended to their displayed name.
                this.name = folder.FolderType == FolderType.SharedFolder ? folder.Name + " " + Daldevel.RemoteDesktopManager.Properties.UIResources.lblKeeperShared : folder.Name;
                this.Uid = folder.FolderUid;
                this.isFolder = true;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Returns a new array on each access, so callers cannot add to the list through it.
            /// </summary>
            public KeeperNode[] Children => children.ToArray();

            public int Count => children.Count;

            public FolderNode Folder
            {
                get;
            }

            public Daldevel.Drawing.Image Image
            {
                get
                {
                    if (isFolder)
                    {
                        return ImageResources.GroupFolderSmall;
                    }

                    return ImageResources.CredentialKeeperSmall;
                }
            }

            public bool Leaf => children.Count == 0;

            public string Name => name;

            public KeeperRecord Record
            {
                get;
            }

            public string Uid
            {
                get;
                private set;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Siblings are unique by display name: a later child with the same Name is dropped.
            /// For example, two records both titled "Admin" in one folder show only the first.
            /// </summary>
            public void AddChildren(KeeperNode child)
            {
                if (children.All(c => c.Name != child.Name))
                {
                    children.Add(child);
                }
            }

            /// <summary>
            /// Returns this node when its name matches; otherwise it walks the non-leaf children,
            /// checking by name and recursing, and stops at the first hit. Returns null when
            /// nothing matches.
            /// </summary>
            public KeeperNode CheckForFolder(string name)
            {
                KeeperNode result = null;

                if (this.name == name)
                {
                    return this;
                }

                foreach (var child in children)
                {
                    if (!child.Leaf)
                    {
                        result = Children.FirstOrDefault(f => f.Name == name);
                        if (result != null)
                        {
                            break;
                        }

                        result = child.CheckForFolder(name);
                        if (result != null)
                        {
                            break;
                        }
                    }
                }

                return result;
            }

            #endregion
        }

        #endregion
    }
}
