namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IMySQLLoginResult
    {
    }
}
