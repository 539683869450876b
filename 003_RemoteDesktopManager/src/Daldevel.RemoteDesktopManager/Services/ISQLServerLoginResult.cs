namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISQLServerLoginResult
    {
    }
}
