/*
 * Favorites preferences page that mirrors the ShowFavoriteInConnectionList option into one check
 * box when it is built. Save writes the check box state back to the option. Nothing is validated,
 * so Save always returns true.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIR = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public partial class FavoritesUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Private Fields

        [Builder.Object] private CheckButton chkShowFavoriteIcon;

        #endregion
        #region Constructors

        public FavoritesUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/UserInterfacePreferences/FavoritesUserInterfacePreferencesView.cs"))
        {
        }

        private FavoritesUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("FavoritesUserInterfacePreferencesView"))
        {
            // Connects the builder objects to the fields; chkShowFavoriteIcon is null until this
            // call runs.
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            Name = "favorites";
            Title = UIR.butFavorites;
            chkShowFavoriteIcon.Active = OptionManager.Options.ShowFavoriteInConnectionList;
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Writes only the one option and always reports success.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.ShowFavoriteInConnectionList = chkShowFavoriteIcon.Active;

            return true;
        }

        #endregion

    }
}
