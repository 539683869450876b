using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The kinds of data sources that the window edits, each with the view of its kind.
        /// </summary>
        private static readonly Dictionary<Type, Func<BaseConnectionDataSource, BaseDataSourceView>> Views = new Dictionary<Type, Func<BaseConnectionDataSource, BaseDataSourceView>>
        {
            [typeof(SQLiteConnectionDataSource)] = dataSource => new SQLiteConnectionView(dataSource),
            [typeof(RDMSConnectionDataSource)] = dataSource => new RDMSConnectionView(dataSource, false),
            [typeof(HubConnectionDataSource)] = dataSource => new HubConnectionView(dataSource),
        };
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
            return Views.ContainsKey(dataSource.GetType());
        }

        private static BaseDataSourceView CreateView(BaseConnectionDataSource dataSource)
        {
            if (!Views.TryGetValue(dataSource.GetType(), out var create))
            {
                throw new NotSupportedException(dataSource.TypeName);
            }

            return create(dataSource);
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
