/*
 * Builds a GTK settings page from the builder object named "FavoritesSystemSettingsView", then
 * connects the builder's handlers to it and translates its text. The public constructor only
 * creates the builder and passes it to the private one. Save stores nothing and returns false.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.ImportExport;
using Daldevel.RemoteDesktopManager.Interfaces.ImportExport;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenter;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.View;
using Gtk;

namespace Client.Views.DataSourceSettings
{
    public class FavoritesDataSourceSettingsView : Box, ISettingPage
    {
        public FavoritesDataSourceSettingsView(RDMSConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The root widget and Autoconnect come from the same builder, so the page and its handlers
        /// stay bound to one set of objects.
        /// </summary>
        private FavoritesDataSourceSettingsView(RDMSConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("FavoritesSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public bool Save()
        {
            return false;
        }
    }
}
