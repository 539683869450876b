/*
 * Asks for a new favorite folder name under a given parent folder and accepts it only when no
 * favorite folder exists yet at the combined path. The Ok handler joins the parent and the typed
 * name and checks the result with the favorite manager. On a duplicate it shows a validation
 * message and keeps the dialog open. Callers read Folder after an Ok response.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;


namespace Client.Windows
{
    public class NewFavoriteFolderWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly Entry txtFolderName;

        #endregion

        private readonly String currentCustomFolder;

        public NewFavoriteFolderWindow(string currentCustomFolder) : this(currentCustomFolder, BuilderHelper.CreateBuilder())
        {
        }

        private NewFavoriteFolderWindow(string currentCustomFolder, Builder builder) : base(builder.GetRawOwnedObject("FavoriteWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.currentCustomFolder = currentCustomFolder;
        }

        /// <summary>
        /// Returns only the bare typed name, read live from the entry, not the joined path that was
        /// checked.
        /// </summary>
        public String Folder => txtFolderName.Text;

        #region Events

        private void OnOk(object sender, EventArgs args)
        {
            // The parent path goes through the trailing-slash helper before the typed name is
            // appended, and the result is checked as a full folder path.
            if (FavoriteManager.FolderExists(StringUtils.EnsureTraillingSlash(this.currentCustomFolder) + this.Folder))
            {
                UIManager.ShowValidationMessage(MsgResources.FavoriteFolderNameAlreadyExists);
                return;
            }

            Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }

        #endregion
    }
}
