namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMSLoginResult
    {
    }
}
