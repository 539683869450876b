using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The authenticator-application second factor, and the account name that the application shows for it.
    /// </summary>
    public class GoogleAuthenticatorTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public static string AccountName { get; set; }

        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.Google;
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            AccountName = info.AccountName;

            if (this.IsPreConfigured(info))
            {
                return UIService.Service?.ConfigureGoogleAuthenticatorPreconfigured(info, info.AccountName) ?? false;
            }

            return UIService.Service?.ConfigureGoogleAuthenticator(info, this.CanConfigureLater) ?? false;
        }
        #endregion
    }
}
