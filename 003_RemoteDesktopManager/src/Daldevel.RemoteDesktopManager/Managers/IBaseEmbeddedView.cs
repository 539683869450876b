namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IBaseEmbeddedView
    {
        void LogOffMacro();
    }
}
