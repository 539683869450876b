using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Thales second factor: nothing is set up for it on this side, so choosing it is all it takes.
    /// </summary>
    public class ThalesTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public override TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.Thales;
        #endregion

        #region Methods
        public override bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            var accountName = info.AccountName;

            info.Reset();
            info.AccountName = accountName;
            info.AuthenticationType = TwoFactorAuthenticationType.Thales;
            info.IsConfigured = true;
            return true;
        }
        #endregion
    }
}
