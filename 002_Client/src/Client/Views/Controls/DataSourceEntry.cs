/*
 * Builds a FlowBox tile for one connection data source. The constructor fills the icon, type name
 * and category label once from the data source it is given, and the tile is not refreshed if that
 * data source changes later.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Controls {
    public class DataSourceEntry : Gtk.FlowBoxChild {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Image imgDataSource = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblName = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCategory = null;
        #endregion

        #region Constructors
        public DataSourceEntry(BaseConnectionDataSource ds) : this(ds, BuilderHelper.CreateBuilder(@"Views/Controls/DataSourceEntry.cs")) { }

        private DataSourceEntry(BaseConnectionDataSource ds, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);

            // ds is dereferenced right below, so a null data source fails here rather than later.
            DataSource = ds;
            imgDataSource.Pixbuf = DataSource.ImageLarge.ToPixbuf();
            lblName.Text = DataSource.TypeName;
            lblCategory.Text = DataSource.DataSourceCategory.ToString();
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource
        public BaseConnectionDataSource DataSource { get; }
        #endregion
    }
}
