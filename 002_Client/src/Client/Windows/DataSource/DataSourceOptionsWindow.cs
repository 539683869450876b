using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// The list of the data sources: the one selected becomes the current one; a data source of a kind that the program holds
    /// (SQLite, Daldevel Server, Hub) is added or edited with the view of its kind, or taken off the list.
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
        [Builder.Object] private readonly ComboBoxText cbType;
        private readonly List<BaseConnectionDataSource> dataSources;

        /// <summary>
        /// The kinds offered to add, in the order of the list of kinds.
        /// </summary>
        private static readonly Func<BaseConnectionDataSource>[] NewDataSources =
        {
            () => new SQLiteConnectionDataSource(),
            () => new RDMSConnectionDataSource(),
            () => new HubConnectionDataSource(),
        };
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
                TreeIter iter = this.storeDataSources.AppendValues(dataSource.Name ?? string.Empty, dataSource.TypeName, dataSource.ID.ToString());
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

        #region Methods
        /// <summary>
        /// Runs the window that edits the data source with the view of its kind; true once OK kept what was typed.
        /// </summary>
        private static bool Edit(BaseConnectionDataSource dataSource)
        {
            var window = new DataSourceEditWindow(dataSource);
            try
            {
                return window.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                window.Destroy();
            }
        }
        #endregion

        #region Event Handlers
        private void OnButAddClicked(object sender, EventArgs e)
        {
            if (this.cbType.Active < 0)
            {
                return;
            }

            BaseConnectionDataSource dataSource = NewDataSources[this.cbType.Active]();
            if (!Edit(dataSource))
            {
                return;
            }

            this.dataSources.Add(dataSource);
            TreeIter iter = this.storeDataSources.AppendValues(dataSource.Name ?? string.Empty, dataSource.TypeName, dataSource.ID.ToString());
            this.tvDataSources.Selection.SelectIter(iter);
        }

        private void OnButEditClicked(object sender, EventArgs e)
        {
            BaseConnectionDataSource dataSource = this.CurrentDataSource;
            if (dataSource == null || !DataSourceEditWindow.CanEdit(dataSource) || !this.tvDataSources.Selection.GetSelected(out TreeIter iter))
            {
                return;
            }

            if (Edit(dataSource))
            {
                this.storeDataSources.SetValue(iter, COLUMN_NAME, dataSource.Name ?? string.Empty);
            }
        }

        private void OnButDeleteClicked(object sender, System.EventArgs e)
        {
            BaseConnectionDataSource dataSource = this.CurrentDataSource;
            if (dataSource == null || !this.tvDataSources.Selection.GetSelected(out TreeIter iter))
            {
                return;
            }

            this.dataSources.Remove(dataSource);
            this.storeDataSources.Remove(ref iter);

            // The open data source stays chosen; once it is the one deleted, the first left takes its place.
            string openID = DataSourceManager.DataSource?.ID.ToString();
            TreeIter chosen = TreeIter.Zero;
            this.storeDataSources.Foreach((model, path, row) =>
            {
                if (chosen.Equals(TreeIter.Zero) || (string)model.GetValue(row, COLUMN_ID) == openID)
                {
                    chosen = row;
                }

                return false;
            });
            if (!chosen.Equals(TreeIter.Zero))
            {
                this.tvDataSources.Selection.SelectIter(chosen);
            }
        }

        private void OnTvDataSourcesRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Accept);
        }
        #endregion
    }
}
