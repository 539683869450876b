/*
 * Lets the user pick one TeamPass item from a tree of folders under a root row named after the
 * username. OnRefresh runs from the constructor through the refresh button's click. It sets the
 * static TeamPassHelper.Uri and ApiKey, which must be in place before GetFolders runs, and caches
 * the folders. RefreshTree then asks TeamPassHelper for each folder's items and rebuilds the
 * store. Both calls go through Task.Run and block on Result until they finish.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using System.Linq;
using System.Threading.Tasks;
using TeamPassManagement;

namespace Client.Windows.Select
{
    public class SelectTeamPassEntryWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ITEM = 2;

        #region Window Components

		[Builder.Object]
		private readonly SearchEntry txtSearch;

		[Builder.Object]
		private readonly TreeView treeTeamPass;

		[Builder.Object]
		private readonly TreeStore storeTeamPass;

		[Builder.Object]
		private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRefresh;

        #endregion

        #region Private fields

        private readonly string host;
        private readonly string apiKey;
        private readonly string username;

        /// <summary>
        /// Folders cached by OnRefresh. While this is null, RefreshTree does nothing.
        /// </summary>
        private TeamPassFolder[] entries;

        #endregion

        #region Constructors

        public SelectTeamPassEntryWindow(string host, string apiKey, string username) : this(host, apiKey, username, BuilderHelper.CreateBuilder())
        { }

        private SelectTeamPassEntryWindow(string host, string apiKey, string username, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.host = host;
            this.apiKey = apiKey;
            this.username = username;

            butRefresh.Click();
        }

        #endregion

        #region Public Properties

        public TeamPassItem SelectedTeamPassItem
        {
            get
            {
                if (!treeTeamPass.Selection.GetSelected(out var model, out var iter))
                    return null;

                // Folder rows hold a TeamPassFolder and the root row holds nothing, so the as cast
                // yields null for them and only item rows enable OK.
                return model.GetValue(iter, MODEL_COLUMN_ITEM) as TeamPassItem;
            }
        }

        #endregion

        #region Private Methods

        private void RefreshTree()
        {
			if (entries == null)
				return;

            storeTeamPass.Clear();

            var root = storeTeamPass.AppendValues(username, ImageResources.GroupFolderSmall.ToPixbuf());
            
			foreach (var folder in entries)
			{
				// Items are fetched again on every call, including every search change. An item is
				// kept only when its label contains the search text, ignoring case, and if
				// txtSearch is null every item matches.
				var items = Task.Run(() => TeamPassHelper.GetItemsInFolder(folder.ID)).Result.Where(item => item.Label.ToUpper().Contains(txtSearch?.Text.ToUpper() ?? string.Empty)).ToArray();

				// Folders with no matching item are left out of the tree.
				if (items.Length == 0)
					continue;

				TreeIter folderNode = storeTeamPass.AppendValues(root, folder.Title, ImageResources.GroupFolderSmall.ToPixbuf(), folder);

				foreach (var item in items)
					storeTeamPass.AppendValues(folderNode, item.Label, ImageResources.CredentialTeampassSmall.ToPixbuf(), item);
			}

            treeTeamPass.ExpandAll();
        }

        private void OnRefresh(object sender, System.EventArgs args)
        {
			// These are static settings shared with every TeamPassHelper caller, so they are set
			// again on each refresh.
			TeamPassHelper.Uri = host;
			TeamPassHelper.ApiKey = apiKey;
			entries = Task.Run(() => TeamPassHelper.GetFolders(username)).Result.ToArray();
			RefreshTree();
        }

        #endregion

        #region Events

        private void OnSearchChange(object sender, System.EventArgs args)
        {
            RefreshTree();
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            butOk.Sensitive = SelectedTeamPassItem != null;
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
                butOk.Click();
        }

        #endregion
    }
}
