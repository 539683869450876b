using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The option service that the core hands out through BusinessManager: the options kept in the option file.
    /// </summary>
    public class CoreOptionService : IOptionService
    {
        #region Properties
        public int NotificationExpiringDays => OptionService.Options.NotificationExpiringDays;
        #endregion
    }
}
