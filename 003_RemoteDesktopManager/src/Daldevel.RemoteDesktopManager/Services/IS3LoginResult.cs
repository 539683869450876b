namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IS3LoginResult
    {
    }
}
