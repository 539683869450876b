namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMOLoginResult
    {
    }
}
