/*
 * Lets the user pick a secret from a Secret Server by reading its folders and secrets through an
 * ISecretServerReader. The folders form a tree. Each folder's backslash path is split into nested
 * rows under a root row that holds a synthetic folder with ID -1. The secrets fill a flat list
 * shown through a filter model. The filter's visible function keeps a secret only when its name
 * matches the entries search and it sits in the selected folder, or in one of that folder's
 * descendants when the sub-folder box is checked. Changing the folder selection, either search or
 * the checkbox re-runs the filter. Refresh reloads everything from the reader.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    public class SelectSecretServerRestEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Both column layouts keep the summary object in column 2, which the properties and the
        /// filter read directly.
        /// </summary>
        private const int MODEL_COLUMN_FOLDER_IMAGE = 0;
        private const int MODEL_COLUMN_FOLDER_NAME = 1;
        private const int MODEL_COLUMN_FOLDER_VALUE = 2;

        private const int MODEL_COLUMN_ENTRY_NAME = 0;
        private const int MODEL_COLUMN_ENTRY_DESCRIPTION = 1;
        private const int MODEL_COLUMN_ENTRY_VALUE = 2;

        [Builder.Object] private readonly SearchEntry txtSearchFolders;
        [Builder.Object] private readonly TreeView tvSecretServerFolders;
        [Builder.Object] private readonly TreeStore storeSecretServerFolders;
        [Builder.Object] private readonly SearchEntry txtSearchEntries;
        [Builder.Object] private readonly TreeView tvSecretServerEntries;
        [Builder.Object] private readonly TreeModelFilter filterSecretServerEntries;
        [Builder.Object] private readonly ListStore storeSecretServerEntries;
        [Builder.Object] private readonly Button butExpandAll;
        [Builder.Object] private readonly Button butCollapseAll;
        [Builder.Object] private readonly CheckButton chkShowSubFolderEntries;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;

        private readonly ISecretServerReader secretServerReader;

        /// <summary>
        /// Cached so that LoadSecrets can resolve each secret's folder path and
        /// IsSecretInCurrentFolder can walk parent chains.
        /// </summary>
        private FolderSummary[] folders;
        private SecretSummary[] secrets;

        public SelectSecretServerRestEntryWindow(ISecretServerReader reader) : this(reader, BuilderHelper.CreateBuilder())
        {

        }

        public SecretSummary CurrentSecret
        {
            get
            {
                if (!this.tvSecretServerEntries.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }


                // The view's model is the filter, so the iterator here belongs to the filter
                // rather than to the underlying list store.
                return model.GetValue(iter, 2) as SecretSummary;
            }
        }

        public FolderSummary CurrentFolder
        {
            get
            {
                if (!this.tvSecretServerFolders.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }


                // The root row yields the synthetic folder with ID -1. Path rows created only as
                // ancestors carry no value and yield null.
                return model.GetValue(iter, 2) as FolderSummary;
            }
        }


        private SelectSecretServerRestEntryWindow(ISecretServerReader reader, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.secretServerReader = reader;


            // Runs for every list row on each Refilter; all three checks must pass for a secret to
            // be shown.
            this.filterSecretServerEntries.VisibleFunc = (model, iter) =>
            {
                var secretSummary = model.GetValue(iter, 2) as SecretSummary;

                if (secretSummary == null)
                {
                    return false;
                }


                // Case-insensitive substring match; an empty search text keeps every name.
                if (!secretSummary.Name.ToUpper().Contains(this.txtSearchEntries.Text.ToUpper()))
                {
                    return false;
                }

                if (!this.IsSecretInCurrentFolder(secretSummary))
                {
                    return false;
                }


                return true;
            };

            this.chkShowSubFolderEntries.Toggled += this.OnShowSubFolderEntriesToggle;


            // A failed first load shows the message, answers Cancel and hides the dialog instead
            // of opening it half-filled.
            try
            {
                this.DoFullLoad();
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(ex.Message);
                Respond(ResponseType.Cancel);
                Hide();
            }

        }

        private void DoFullLoad()
        {
            // Folders load first, because LoadSecrets looks up folder paths in this.folders.
            this.LoadFolders();
            this.LoadSecrets();
        }

        private void LoadFolders()
        {
            this.folders = this.secretServerReader.GetFolders();
            this.FilterFolders();
        }

        private void LoadSecrets()
        {
            this.secrets = this.secretServerReader.GetSecrets();
            this.storeSecretServerEntries.Clear();

            if (this.secrets == null)
            {
                return;
            }


            foreach (var secretSummary in this.secrets)
            {
                // The second column shows the folder path. It is empty for FolderID -1, and "\"
                // when the folder ID is not among the loaded folders; for example, FolderID 7 with
                // no folder 7 shows "\".
                this.storeSecretServerEntries.AppendValues(secretSummary.Name, secretSummary.FolderID == -1 ? string.Empty : this.folders.FirstOrDefault(x => x.ID == secretSummary.FolderID)?.FolderPath ?? @"\", secretSummary);
            }


            // Re-applies the visible function to the freshly filled store.
            this.filterSecretServerEntries.Refilter();
        }


        private void FilterFolders()
        {
            // Captures the selected row before the store is cleared; with no selection it stays
            // TreeIter.Zero and the first row is chosen below.
            this.tvSecretServerFolders.Selection.GetSelected(out TreeIter currentRow);
            this.storeSecretServerFolders.Clear();

            if (this.folders == null)
            {
                return;
            }


            // The root row shows the configured username and carries ID -1, which
            // IsSecretInCurrentFolder treats as the top of the hierarchy.
            var rootRow = this.storeSecretServerFolders.AppendValues(ImageResources.GroupRootSmall.ToPixbuf(), this.secretServerReader?.Configuration?.GetUsername(true), new FolderSummary() { ID = -1 });


            foreach (var folder in this.folders)
            {
                // A folder whose own name fails the search is skipped. Its row may still appear,
                // without a value, as an ancestor of a matching folder.
                if (!folder.FolderName.ToUpper().Contains(this.txtSearchFolders.Text.ToUpper()))
                {
                    continue;
                }


                // Trimming the trailing backslash before the lookup keeps the leaf name intact:
                // for "\Team\Servers\" GetEntryNode walks to "Servers" under "Team". SetValues
                // then attaches the icon, name and summary to that row.
                this.storeSecretServerFolders.SetValues(this.GetEntryNode(folder.FolderPath.TrimEnd('\\'), rootRow), ImageResources.GroupFolderSmall.ToPixbuf(), folder.FolderName, folder);
            }


            // Falls back to the first row, which is the root, when nothing was selected before.
            if (currentRow.Equals(TreeIter.Zero) && this.tvSecretServerFolders.Model.GetIterFirst(out TreeIter treeFirstIter))
            {
                currentRow = treeFirstIter;
            }

            this.tvSecretServerFolders.Selection.SelectIter(currentRow);
            // Expands the ancestors so that the selected row is visible.
            this.tvSecretServerFolders.ExpandToPath(this.tvSecretServerFolders.Model.GetPath(currentRow));
        }

        private TreeIter GetEntryNode(string directory, TreeIter rootNode)
        {
            // Empty pieces are dropped, so "\A\B" gives A then B, and an empty path returns the
            // root row unchanged.
            var dirParts = new Queue<string>(directory.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries));

            TreeIter iter = rootNode;

            foreach (var dirpart in dirParts)
            {
                // With no children yet, the piece cannot exist, so a new row is appended straight
                // away.
                if (!this.storeSecretServerFolders.IterHasChild(iter))
                {
                    iter = this.storeSecretServerFolders.AppendValues(iter, ImageResources.GroupFolderSmall.ToPixbuf(), dirpart);
                }
                else
                {
                    this.storeSecretServerFolders.IterChildren(out var childIter, iter);

                    bool childFound;
                    // Linear scan of the siblings, comparing column 1 by exact, case-sensitive
                    // text.
                    do
                    {
                        var value = this.storeSecretServerFolders.GetValue(childIter, 1);
                        childFound = (value?.ToString() ?? string.Empty).Equals(dirpart);

                    } while (!childFound && this.storeSecretServerFolders.IterNext(ref childIter));

                    if (childFound)
                    {
                        iter = childIter;
                    }
                    else
                    {
                        // No sibling has this name, so the row is appended as the last child.
                        iter = this.storeSecretServerFolders.AppendValues(iter, ImageResources.GroupFolderSmall.ToPixbuf(), dirpart);
                    }
                }
            }


            // The deepest row for the path; rows created here carry only an icon and a name until
            // the caller sets a value.
            return iter;
        }

        private bool IsSecretInCurrentFolder(SecretSummary secret)
        {
            if (this.CurrentFolder == null)
            {
                // With no folder selected, or a valueless ancestor row selected, no secret is
                // shown.
                return false;
            }


            int? folderId = secret.FolderID;

            if (!this.chkShowSubFolderEntries.Active)
            {
                // Without sub-folders only an exact match counts; the root (ID -1) then shows only
                // secrets whose FolderID is -1.
                return folderId != null && folderId == this.CurrentFolder.ID;
            }


            if (this.CurrentFolder.ID == -1)
            {
                // The root with sub-folders included shows every secret.
                return true;
            }

            // Walks up the parents from the secret's folder. For example, a secret in folder 12
            // whose parent is 5 matches a selected folder 5 on the second pass. The walk ends at
            // null, at -1, or at a folder missing from this.folders.
            while (folderId != null && folderId != -1)
            {
                if (folderId == this.CurrentFolder.ID)
                {
                    return true;
                }


                folderId = this.folders.FirstOrDefault(f => f.ID == folderId)?.ParentFolderID;
            }


            return false;
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            try
            {
                // Unlike the constructor, a failed refresh keeps the dialog open after showing the
                // error.
                this.DoFullLoad();
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        private void OnExpandAll(object sender, EventArgs args)
        {
            this.tvSecretServerFolders.ExpandAll();
        }

        private void OnCollapseAll(object sender, EventArgs args)
        {
            this.tvSecretServerFolders.CollapseAll();
        }

        private void OnShowSubFolderEntriesToggle(object sender, EventArgs e)
        {
            // The toggle re-filters only when the reader's configuration has a non-empty Host.
            if (string.IsNullOrEmpty(this.secretServerReader?.Configuration?.Host))
            {
                return;
            }


            this.filterSecretServerEntries.Refilter();
        }

        private void OnSearchChangeEntries(object sender, EventArgs args)
        {
            this.filterSecretServerEntries.Refilter();
        }

        private void OnSearchChangeFolders(object sender, EventArgs args)
        {
            this.FilterFolders();
        }

        private void OnSelectionChangeEntries(object sender, EventArgs args)
        {
            // OK is enabled only while a visible secret row is selected.
            this.butOk.Sensitive = this.CurrentSecret != null;
        }

        private void OnSelectionChangeFolders(object sender, EventArgs args)
        {
            // The selected folder decides which secrets pass the filter, so the list must be
            // re-filtered.
            this.filterSecretServerEntries.Refilter();
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
