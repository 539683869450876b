namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOfflinePasswordResult
    {
        bool Canceled { get; }

        string Password { get; }
    }
}
