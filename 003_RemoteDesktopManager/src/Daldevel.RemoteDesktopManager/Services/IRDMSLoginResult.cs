namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMSLoginResult
    {
        bool Canceled { get; set; }

        bool GoOffline { get; set; }

        string Password { get; set; }

        string UserName { get; set; }
    }
}
