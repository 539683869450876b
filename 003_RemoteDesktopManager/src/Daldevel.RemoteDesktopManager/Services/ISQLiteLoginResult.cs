namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISQLiteLoginResult
    {
    }
}
