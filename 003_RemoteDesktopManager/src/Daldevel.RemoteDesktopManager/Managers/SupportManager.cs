using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SupportManager
    {
        #region Methods
        public static bool IsSupported(BaseConnectionTypeDescriptor descriptor)
        {
            return SupportService.IsSupported(descriptor);
        }
        #endregion
    }
}
