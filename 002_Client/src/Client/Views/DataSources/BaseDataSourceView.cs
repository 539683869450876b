using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Views.DataSources
{
    /// <summary>
    /// The settings view of a data source of one type: it loads the data source, checks what was typed and saves it back.
    /// </summary>
    public abstract class BaseDataSourceView : Gtk.Box
    {
        #region Constructors
        protected BaseDataSourceView(IntPtr raw) : base(raw)
        {
        }
        #endregion

        #region Properties
        public BaseConnectionDataSource ConnectionDataSource { get; protected set; }

        public abstract DataSourceType DataSourceType { get; }
        #endregion

        #region Methods
        public abstract void Save();

        public abstract bool ValidateDataSource();
        #endregion
    }
}
