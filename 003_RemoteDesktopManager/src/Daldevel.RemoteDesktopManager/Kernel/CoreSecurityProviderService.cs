using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The passphrases that the options keep, encrypted with the application password's encryption info.
    /// </summary>
    public class CoreSecurityProviderService : ISecurityProviderService
    {
        #region Methods
        /// <summary>
        /// Writes the option file again, so that what it keeps encrypted follows the current encryption info; only when forced or when there is an application password.
        /// </summary>
        public void EncryptPassphraseFiles(bool force)
        {
            if (force || LockService.CanLockWithApplicationPassword)
            {
                OptionService.SaveOptions();
            }
        }
        #endregion
    }
}
