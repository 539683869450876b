/*
 * Builds a GTK settings page the same way as the favorites page, but from the builder object
 * "GeneralSystemSettingsView". The public constructor creates a builder, and the private one takes
 * the root widget from it, autoconnects and translates. Save writes nothing and returns false.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenter;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.DataSourceSettings
{
    public class GeneralDataSourceSettingsView : Box, ISettingPage
    {
        public GeneralDataSourceSettingsView(RDMSConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private GeneralDataSourceSettingsView(RDMSConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("GeneralSystemSettingsView"))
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
