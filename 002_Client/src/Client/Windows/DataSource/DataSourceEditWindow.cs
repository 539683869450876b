using System;
using Client.Helpers;
using Client.Views.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// Edits one data source with the view of its kind; OK keeps what was typed once the view accepts it.
    /// </summary>
    public class DataSourceEditWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Box boxView;
        private readonly BaseDataSourceView view;
        #endregion

        #region Constructors
        public DataSourceEditWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private DataSourceEditWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("DataSourceEditWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Title = dataSource.TypeName;
            this.view = CreateView(dataSource);
            this.boxView.PackStart(this.view, true, true, 0);
            this.view.Show();
        }
        #endregion

        #region Properties
        public BaseDataSourceView View => this.view;
        #endregion

        #region Methods
        /// <summary>
        /// Whether the window can edit a data source of this kind.
        /// </summary>
        public static bool CanEdit(BaseConnectionDataSource dataSource)
        {
            return dataSource is SQLiteConnectionDataSource || dataSource is RDMSConnectionDataSource || dataSource is HubConnectionDataSource;
        }

        private static BaseDataSourceView CreateView(BaseConnectionDataSource dataSource)
        {
            switch (dataSource)
            {
                case SQLiteConnectionDataSource _:
                    return new SQLiteConnectionView(dataSource);
                case RDMSConnectionDataSource _:
                    return new RDMSConnectionView(dataSource, false);
                case HubConnectionDataSource _:
                    return new HubConnectionView(dataSource);
                default:
                    throw new NotSupportedException(dataSource.TypeName);
            }
        }
        #endregion

        #region Event Handlers
        private void OnButOkClicked(object sender, EventArgs e)
        {
            if (!this.view.ValidateDataSource())
            {
                return;
            }

            this.view.Save();
            this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
