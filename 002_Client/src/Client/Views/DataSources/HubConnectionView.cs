using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSources
{
    /// <summary>
    /// The settings of a Hub data source: its name and the address of its Hub.
    /// </summary>
    public class HubConnectionView : BaseDataSourceView
    {
        #region Fields
#pragma warning disable 649
        [Builder.Object]
        private readonly Entry txtName;

        [Builder.Object]
        private readonly Entry txtHost;
#pragma warning restore 649
        #endregion

        #region Constructors
        public HubConnectionView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private HubConnectionView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.ConnectionDataSource = dataSource;
            this.txtName.Text = dataSource.Name ?? string.Empty;
            this.txtHost.Text = this.DataSource.HubHost ?? string.Empty;
        }
        #endregion

        #region Properties
        public override DataSourceType DataSourceType => DataSourceType.Hub;

        private HubConnectionDataSource DataSource => (HubConnectionDataSource)this.ConnectionDataSource;
        #endregion

        #region Methods
        public override void Save()
        {
            this.DataSource.Name = this.txtName.Text.Trim();
            this.DataSource.HubHost = this.txtHost.Text.Trim();
        }

        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.txtHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            return ValidationHelper.IsValidWebUrlWithMessage(this.txtHost.Text.Trim());
        }
        #endregion
    }
}
