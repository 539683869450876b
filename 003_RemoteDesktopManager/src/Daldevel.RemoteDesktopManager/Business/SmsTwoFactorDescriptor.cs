using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The second factor sent by text message, to the cell phone of the user (given by the user management view).
    /// </summary>
    public class SmsTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public static string CellPhone { get; set; }

        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.SMS;
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            if (this.UsageMode == TwoFactorUsageMode.ServerView && !string.IsNullOrEmpty(CellPhone))
            {
                info.AccountName = CellPhone;
            }

            return UIService.Service?.ConfigureSms(info, manager, this.CanConfigureLater, userInfoID) ?? false;
        }
        #endregion
    }
}
