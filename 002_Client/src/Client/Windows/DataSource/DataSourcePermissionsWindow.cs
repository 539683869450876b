using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// Shows the users of a data source and which of them administer it.
    /// </summary>
    public class DataSourcePermissionsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblDataSourceName;
        [Builder.Object] private readonly ListStore storeUsers;
        #endregion

        #region Constructors
        public DataSourcePermissionsWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private DataSourcePermissionsWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("DataSourcePermissionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblDataSourceName.Text = dataSource?.Name ?? string.Empty;
            if (dataSource == null || !dataSource.Security.IsUserSupported)
            {
                return;
            }

            foreach (UserEntity user in dataSource.Security.GetUsers() ?? new UserEntity[0])
            {
                this.storeUsers.AppendValues(user.UserSecurity?.Name ?? string.Empty, user.IsAdministrator ? "Yes" : "No");
            }
        }
        #endregion
    }
}
