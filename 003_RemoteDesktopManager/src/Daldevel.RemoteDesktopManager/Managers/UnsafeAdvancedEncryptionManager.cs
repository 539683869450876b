using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UnsafeAdvancedEncryptionManager
    {
        #region Methods
        public static string GenerateEncryptionInfo(string password, int iterations)
        {
            return UnsafeEncryptionService.GenerateEncryptionInfo(password, iterations);
        }
        #endregion
    }
}
