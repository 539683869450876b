using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The second factor sent by email.
    /// </summary>
    public class EmailTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.Email;
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            if (this.IsPreConfigured(info))
            {
                return UIService.Service?.ConfigureEmailAuthenticatorPreconfigured(info, info.AccountName, manager, userInfoID) ?? false;
            }

            return UIService.Service?.ConfigureEmailAuthenticator(info, manager, this.CanConfigureLater) ?? false;
        }
        #endregion
    }
}
