using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// The list of the data sources: the one selected becomes the current one, a data source can be taken off the list.
    /// </summary>
    public class DataSourceOptionsWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_NAME = 0;
        private const int COLUMN_TYPE = 1;
        private const int COLUMN_ID = 2;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeDataSources;
        [Builder.Object] private readonly TreeView tvDataSources;
        private readonly List<BaseConnectionDataSource> dataSources;
        #endregion

        #region Constructors
        public DataSourceOptionsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DataSourceOptionsWindow(Builder builder) : base(builder.GetRawOwnedObject("DataSourceOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSources = OptionManager.OptionSensitive.DataSourceList.Select(d => d.Clone()).ToList();
            foreach (BaseConnectionDataSource dataSource in this.dataSources)
            {
                TreeIter iter = this.storeDataSources.AppendValues(dataSource.Name ?? string.Empty, dataSource.DataSourceType.ToString(), dataSource.ID.ToString());
                if (DataSourceManager.DataSource != null && dataSource.ID == DataSourceManager.DataSource.ID)
                {
                    this.tvDataSources.Selection.SelectIter(iter);
                }
            }
        }
        #endregion

        #region Properties
        public BaseConnectionDataSource CurrentDataSource
        {
            get
            {
                if (!this.tvDataSources.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                string id = (string)this.storeDataSources.GetValue(iter, COLUMN_ID);
                return this.dataSources.FirstOrDefault(d => d.ID.ToString() == id);
            }
        }

        public BaseConnectionDataSource[] DataSources => this.dataSources.ToArray();
        #endregion

        #region Event Handlers
        private void OnButDeleteClicked(object sender, System.EventArgs e)
        {
            BaseConnectionDataSource dataSource = this.CurrentDataSource;
            if (dataSource == null || !this.tvDataSources.Selection.GetSelected(out TreeIter iter))
            {
                return;
            }

            this.dataSources.Remove(dataSource);
            this.storeDataSources.Remove(ref iter);
        }

        private void OnTvDataSourcesRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Accept);
        }
        #endregion
    }
}
