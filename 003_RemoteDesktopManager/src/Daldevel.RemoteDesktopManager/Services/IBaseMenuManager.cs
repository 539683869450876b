namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseMenuManager
    {
    }
}
