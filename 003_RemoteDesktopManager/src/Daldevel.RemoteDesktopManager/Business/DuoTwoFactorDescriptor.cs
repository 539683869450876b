using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Duo second factor, through the Duo account that the data source names.
    /// </summary>
    public class DuoTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.Duo;

        public BaseConnectionDataSource DataSource { get; set; }

        public string UserName { get; private set; }
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            if (this.IsPreConfigured(info))
            {
                return UIService.Service?.ConfigureDuoPreconfigured(info, this.DataSource, this.UsageMode, userInfoID) ?? false;
            }

            return UIService.Service?.ConfigureDuo(info, this.CanConfigureLater, this.DataSource, this.UsageMode, userInfoID, this.UserName) ?? false;
        }

        public void Initialize(string userName)
        {
            this.UserName = userName;
        }

        public override void InitializeDataSourceMode(BaseConnectionDataSource dataSource, TwoFactorInfo info)
        {
            base.InitializeDataSourceMode(dataSource, info);
            this.DataSource = dataSource;
        }
        #endregion
    }
}
