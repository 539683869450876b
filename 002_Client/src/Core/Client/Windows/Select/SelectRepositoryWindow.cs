/*
 * Lets the user choose one repository from a filterable list and exposes the choice through
 * Repository. The constructor fills the ListStore behind the view's TreeModelFilter and selects
 * the row whose ID matches initialSelection. OnSelectionChanged keeps Repository and the Ok button
 * in step with the selection, and OnOk or a double-click on a row closes with Ok. Search text is
 * stored upper-cased and VisibleFunc compares it against upper-cased names, so the filter is
 * case-insensitive.
 */
using Client.Helpers;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Support.Gtk;
using Gtk;
using System;
using Image = Daldevel.Drawing.Image;
using Action = System.Action;

namespace Client.Windows.Select
{
    public class SelectRepositoryWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Column positions in the list store: 0 is the icon, 1 the name used for filtering, 2 the
        /// RepositoryEntity.
        /// </summary>
        private const int NAME_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly SearchEntry seSearchRepo;
        [Builder.Object] private readonly TreeView tvRepositories;

        #endregion

        #region Constructor

        public SelectRepositoryWindow(RepositoryEntity[] repositories, RepositoryEntity initialSelection) : this(repositories, initialSelection, BuilderHelper.CreateBuilder())
        {

        }

        private SelectRepositoryWindow(RepositoryEntity[] repositories, RepositoryEntity initialSelection, Builder builder) : base(builder.GetRawOwnedObject("SelectRepositoryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The view's model must be a TreeModelFilter over a ListStore. If the UI definition
            // supplies anything else, the constructor stops and the list stays empty.
            if (!(tvRepositories.Model is TreeModelFilter treeModelFilter))
            {
                return;
            }

            if (!(treeModelFilter.ChildModel is ListStore listStore))
            {
                return;
            }

            treeModelFilter.VisibleFunc = VisibleFunc;
            var image = ImageResources.RibbonRepositoryLarge.ToPixbuf();
            foreach (RepositoryEntity repository in repositories)
            {
                // Rows are appended to the child store, so each iter is converted to the filter's
                // coordinates before the view can select it.
                TreeIter iter = listStore.AppendValues(image, repository.Name, repository, 5, 5, 13000);
                iter = treeModelFilter.ConvertChildIterToIter(iter);
                if (repository.ID == initialSelection?.ID)
                {
                    tvRepositories.Selection.SelectIter(iter);
                }
            }
        }

        #endregion

        #region Properties

        public RepositoryEntity Repository
        {
            get;
            private set;
        }

        private string SearchText
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rows with an empty name are hidden even with no search. Otherwise every row shows for an
        /// empty search, or only rows whose upper-cased name contains SearchText. Example: typing
        /// "prod" stores "PROD", which matches "Production".
        /// </summary>
        private bool VisibleFunc(ITreeModel model, TreeIter iter)
        {
            string name = model.GetValue(iter, NAME_COL_INDEX) as string;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            return string.IsNullOrEmpty(SearchText) || name.ToUpper().Contains(SearchText);
        }

        #endregion

        #region UI Events

        /// <summary>
        /// ConnectBefore lets this handler see the press before the view's default handling.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            Gdk.EventButton eventButton = args.Event;
            int x = (int)eventButton.X;
            int y = (int)eventButton.Y;

            // Only a double-click on an actual row confirms; a double-click on empty space is
            // ignored.
            if (eventButton.Type == Gdk.EventType.TwoButtonPress)
            {
                if (!tvRepositories.GetPathAtPos(x, y, out var path))
                {
                    return;
                }

                OnOk(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears Repository so a caller reading it after Cancel gets null.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            Repository = null;
            Respond(ResponseType.Cancel);
            Hide();
        }

        /// <summary>
        /// Repository is not set here; it already holds the row chosen in OnSelectionChanged, so
        /// this only checks that something is selected before responding Ok.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (!tvRepositories.Selection.GetSelected(out var iter))
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            Hide();
        }

        private void OnSearchChanged(object sender, EventArgs args)
        {
            if (!(sender is SearchEntry searchEntry))
            {
                return;
            }

            // Refilter re-runs VisibleFunc on every row, so the new SearchText takes effect.
            SearchText = searchEntry.Text.ToUpper();
            (tvRepositories.Model as TreeModelFilter)?.Refilter();
        }

        /// <summary>
        /// Reads column 2 through the filter model, which is the view's model and maps to the
        /// store's entity column.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            if (tvRepositories.Selection.GetSelected(out var model, out var iter))
            {
                Repository = (RepositoryEntity)model.GetValue(iter, OBJECT_COL_INDEX);
            }
            else
            {
                Repository = null;
            }

            butOk.Sensitive = Repository != null;
        }

        #endregion
    }
}
