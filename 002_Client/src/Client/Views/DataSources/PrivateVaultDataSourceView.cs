using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSources
{
    /// <summary>
    /// The private vault page of a data source's settings: whether the user's private vault is used, and its own offline mode.
    /// </summary>
    public class PrivateVaultDataSourceView : Gtk.Box
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkUsePrivateVault = null;
        [Builder.Object] private readonly Entry txtPrivateVaultName = null;
        #endregion

        #region Constructors
        public PrivateVaultDataSourceView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private PrivateVaultDataSourceView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.LoadDataSource(dataSource);
        }
        #endregion

        #region Methods
        public void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            var privateVault = connectionDataSource?.PrivateVaultDataSource;
            this.chkUsePrivateVault.Active = privateVault != null;
            this.txtPrivateVaultName.Text = privateVault?.Name ?? string.Empty;
        }

        public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
        {
            if (connectionDataSource == null)
            {
                return;
            }

            if (!this.chkUsePrivateVault.Active)
            {
                connectionDataSource.PrivateVaultDataSource = null;
                return;
            }

            var privateVault = connectionDataSource.PrivateVaultDataSource ?? connectionDataSource.CreatePrivateVaultDataSource();
            if (privateVault != null)
            {
                privateVault.Name = this.txtPrivateVaultName.Text;
            }

            connectionDataSource.PrivateVaultDataSource = privateVault;
        }

        public void SetControlStates()
        {
            this.txtPrivateVaultName.Sensitive = this.chkUsePrivateVault.Active;
        }

        public bool ValidateDataSource()
        {
            if (this.chkUsePrivateVault.Active && string.IsNullOrWhiteSpace(this.txtPrivateVaultName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            return true;
        }
        #endregion

        #region UI Events
        private void OnUsePrivateVaultToggled(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion
    }
}
