/*
 * Lets the user pick one secret from a tree that rebuilds each entry's folder path under a root
 * row named after the connection's username. OnRefresh runs from the constructor through the
 * refresh button's click, fetches every entry through the reader's proxy and caches them in
 * entries. RefreshTree rebuilds the whole store from that cache on each refresh or search change,
 * and GetEntryNode finds or creates the folder rows for each entry. Only entry rows carry a
 * SecretServerEntry, so folder and root rows do not enable OK.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Gtk;
using Client.Helpers;
using Client.Windows;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Select
{
    public class SelectSecretServerEntryWindow : BaseModalDialog
    {
        /// <summary>
        /// Columns: 0 holds the display text, 1 the icon and 2 the SecretServerEntry; folder and
        /// root rows leave column 2 unset.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_IMAGE = 1;
        private const int MODEL_COLUMN_ITEM = 2;

        #region Window Components

		[Builder.Object]
		private readonly SearchEntry txtSearch;

		[Builder.Object]
		private readonly TreeView treeSecretServer;

		[Builder.Object]
		private readonly TreeStore storeSecretServer;

		[Builder.Object]
		private readonly Button butOk;

        [Builder.Object]
        private readonly Button butRefresh;

        #endregion

        #region Private fields

        private readonly CredentialsConnection credentialConnection;
        private SecretServerEntry[] entries;
        private readonly SecretServerReader secretServerReader;

        #endregion

        #region Constructors

        public SelectSecretServerEntryWindow(CredentialsConnection credential, SecretServerReader reader) : this(credential, reader, BuilderHelper.CreateBuilder())
        { }

        private SelectSecretServerEntryWindow(CredentialsConnection credential, SecretServerReader reader, Builder builder) : base (builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            credentialConnection = credential;
            secretServerReader = reader;

            butRefresh.Click();
        }

        #endregion

        #region Public Properties

        public SecretServerEntry SelectedSecretServerEntry
        {
            get
            {
                if (!treeSecretServer.Selection.GetSelected(out var model, out var iter))
                    return null;

                return model.GetValue(iter, MODEL_COLUMN_ITEM) as SecretServerEntry;
            }
        }

        #endregion

        #region Private Method

        // List all entries
        private void RefreshTree(string currentGroup = null)
        {
            storeSecretServer.Clear();
			
            // The root row is added before the empty check, so it appears even when nothing was
            // fetched.
            TreeIter iter = storeSecretServer.AppendValues(credentialConnection.SecretServerUsername, ImageResources.GroupFolderSmall.ToPixbuf());

            if (entries == null || entries.Length == 0)
                return;

			foreach (var entry in entries)
            {
				// Case-insensitive name match. Only matching entries create folder rows, so
				// folders with no visible entry never appear.
				if (!entry.SecretName.ToUpper().Contains(txtSearch.Text.ToUpper()))
					continue;

				storeSecretServer.AppendValues(GetEntryNode(entry, iter), entry.SecretName, ImageResources.RibbonCredentialsSmall.ToPixbuf(), entry);
			}

            treeSecretServer.ExpandAll();
        }
        private TreeIter GetEntryNode(SecretServerEntry entry, TreeIter rootNode)
        {
			// Splits the folder name on '/' and drops empty parts, so "/A/B/" gives A then B, and
			// an empty folder name places the entry directly under the root.
			var path = new Queue<string>(entry.FolderName.Split(new [] { '/' }, System.StringSplitOptions.RemoveEmptyEntries));
			
			//group nodes
			var parentNode = rootNode;
			TreeIter childNode = rootNode;

			foreach (var groupName in path)
			{
				// A parent with no children cannot already hold this group, so the group row is
				// created at once.
				if (!storeSecretServer.IterHasChild(parentNode))
				{
					parentNode = storeSecretServer.AppendValues(parentNode, groupName, ImageResources.GroupFolderSmall.ToPixbuf());
					continue;
				}

				storeSecretServer.IterChildren(out childNode, parentNode);

				bool isEqualValue;

				// Scans the siblings from the first child using IterNext until a name equals
				// groupName exactly, with case counted. If none does, a new group row is appended.
				do
				{
					isEqualValue = (storeSecretServer.GetValue(childNode, MODEL_COLUMN_NAME)?.ToString() ?? string.Empty).Equals(groupName);
				}
				while (!isEqualValue && storeSecretServer.IterNext(ref childNode));

				if (isEqualValue)
				{
					parentNode = childNode;
				}
				else
				{
					parentNode = storeSecretServer.AppendValues(parentNode, groupName, ImageResources.GroupFolderSmall.ToPixbuf());
				}
			}

			return parentNode;

		}

		#endregion

		#region Events

		private void OnRefresh(object sender, System.EventArgs args)
		{
			entries = secretServerReader.Proxy.GetEntries();
			RefreshTree();
		}

		private void OnSearchChange(object sender, System.EventArgs args)
		{
			RefreshTree();
		}

		private void OnSelectionChange(object sender, System.EventArgs args)
		{
			butOk.Sensitive = SelectedSecretServerEntry != null;
		}

		private void OnSelect(object sender, RowActivatedArgs args)
		{
			if (butOk.Sensitive)
				butOk.Click();
		}
		#endregion
	}
}
