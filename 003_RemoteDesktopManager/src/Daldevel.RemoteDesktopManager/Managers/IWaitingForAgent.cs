namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IWaitingForAgent
    {
    }
}
