using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The core's services, for the code that is handed them rather than calling the managers.
    /// </summary>
    public static class BusinessManager
    {
        #region Properties
        public static IHelperService HelperService { get; } = new CoreHelperService();

        public static ILogService LogService { get; } = new CoreLogService();

        public static IOptionService OptionService { get; } = new CoreOptionService();

        public static IProfilerService ProfilerService { get; } = new CoreProfilerService();
        #endregion

        public static ISecurityProviderService SecurityProviderService { get; } = new CoreSecurityProviderService();
    }
}
