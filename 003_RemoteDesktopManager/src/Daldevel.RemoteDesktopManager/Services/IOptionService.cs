namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The application's options, for the code that is handed the core's services.
    /// </summary>
    public interface IOptionService
    {
        int NotificationExpiringDays { get; }
    }
}
