using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A kind of second factor and how it is configured; this base one is no second factor at all.
    /// </summary>
    public class BaseTwoFactorDescriptor
    {
        #region Properties
        public virtual TwoFactorAuthenticationType AuthenticationType => TwoFactorAuthenticationType.None;

        public TwoFactorInfo Info { get; private set; }

        public ISecurityManager Manager { get; private set; }

        public TwoFactorUsageMode UsageMode { get; private set; }

        public string UserInfoID { get; private set; }

        /// <summary>
        /// An administrator configuring the factor of another user may leave its set-up to that user.
        /// </summary>
        protected bool CanConfigureLater => this.UsageMode == TwoFactorUsageMode.ServerView;
        #endregion

        #region Methods
        /// <summary>
        /// Sets the factor up in <paramref name="info"/>, asking the user what it needs; false when he cancels.
        /// </summary>
        public virtual bool Configure(TwoFactorInfo info, ISecurityManager manager, Guid userInfoID)
        {
            info.Reset();
            return true;
        }

        public virtual void InitializeDataSourceMode(BaseConnectionDataSource dataSource, TwoFactorInfo info)
        {
            this.Info = info;
            this.Manager = null;
            this.UserInfoID = null;
            this.UsageMode = TwoFactorUsageMode.ConnectionDataSource;
        }

        public virtual void InitializeServerMode(string userInfoID, TwoFactorInfo info, ISecurityManager manager)
        {
            this.Info = info;
            this.Manager = manager;
            this.UserInfoID = userInfoID;
            this.UsageMode = TwoFactorUsageMode.ServerView;
        }

        /// <summary>
        /// Whether <paramref name="info"/> holds this factor, chosen earlier and left for the user to set up.
        /// </summary>
        protected bool IsPreConfigured(TwoFactorInfo info)
        {
            return info.IsPreConfigured && TwoFactorService.Find(info.AuthenticationType) == this;
        }
        #endregion
    }
}
