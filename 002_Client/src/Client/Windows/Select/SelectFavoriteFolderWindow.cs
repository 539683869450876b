using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Picks the favorite folder that favorites are added to.
    /// </summary>
    public class SelectFavoriteFolderWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_LABEL = 0;
        private const int COLUMN_FOLDER = 1;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeFolders;
        [Builder.Object] private readonly TreeView tvFolders;
        #endregion

        #region Constructors
        public SelectFavoriteFolderWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectFavoriteFolderWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectFavoriteFolderWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            foreach (string folder in FavoriteManager.Folders)
            {
                this.storeFolders.AppendValues(string.IsNullOrEmpty(folder) ? "Favorites" : folder, folder);
            }

            if (this.storeFolders.GetIterFirst(out TreeIter iter))
            {
                this.tvFolders.Selection.SelectIter(iter);
            }
        }
        #endregion

        #region Properties
        public string CurrentCustomFolder => this.tvFolders.Selection.GetSelected(out TreeIter iter) ? (string)this.storeFolders.GetValue(iter, COLUMN_FOLDER) : string.Empty;
        #endregion

        #region Event Handlers
        private void OnTvFoldersRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
