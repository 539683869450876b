using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSources
{
    /// <summary>
    /// The settings of an SQLite data source: its name and the file that holds its entries (created on first use).
    /// </summary>
    public class SQLiteConnectionView : BaseDataSourceView
    {
        #region Fields
#pragma warning disable 649
        [Builder.Object]
        private readonly Entry txtName;

        [Builder.Object]
        private readonly Entry txtDatabase;
#pragma warning restore 649
        #endregion

        #region Constructors
        public SQLiteConnectionView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private SQLiteConnectionView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.ConnectionDataSource = dataSource;
            this.txtName.Text = dataSource.Name ?? string.Empty;
            this.txtDatabase.Text = this.DataSource.Database ?? string.Empty;
        }
        #endregion

        #region Properties
        public override DataSourceType DataSourceType => DataSourceType.SQLite;

        private SQLiteConnectionDataSource DataSource => (SQLiteConnectionDataSource)this.ConnectionDataSource;
        #endregion

        #region Methods
        public override void Save()
        {
            this.DataSource.Name = this.txtName.Text.Trim();
            this.DataSource.Database = this.txtDatabase.Text.Trim();
        }

        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtDatabase.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            return true;
        }
        #endregion

        #region Signal Handlers
        private void OnBrowseClicked(object sender, EventArgs args)
        {
            var dialog = new FileChooserDialog(UIResources.lblOpen, UIManager.GetCurrentModalWindow(), FileChooserAction.Save, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept);
            dialog.DoOverwriteConfirmation = false;
            dialog.AddFilter(new FileFilter { Name = "SQLite (*.db)" });
            dialog.Filter.AddPattern("*.db");
            try
            {
                if (dialog.Run() == (int)ResponseType.Accept)
                {
                    this.txtDatabase.Text = dialog.Filename;
                }
            }
            finally
            {
                dialog.Destroy();
            }
        }
        #endregion
    }
}
