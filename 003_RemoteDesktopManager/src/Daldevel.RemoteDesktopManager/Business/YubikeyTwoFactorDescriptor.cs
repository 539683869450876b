using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The second factor given by a YubiKey.
    /// </summary>
    public class YubikeyTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.Yubikey;
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            if (this.IsPreConfigured(info))
            {
                return UIService.Service?.ConfigureYubikeyPreconfigured(info) ?? false;
            }

            return UIService.Service?.ConfigureYubikey(info, this.CanConfigureLater) ?? false;
        }
        #endregion
    }
}
