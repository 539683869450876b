namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IConnectionEngine
    {
    }
}
