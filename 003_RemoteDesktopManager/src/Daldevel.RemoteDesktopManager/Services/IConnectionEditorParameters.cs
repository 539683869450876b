namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionEditorParameters
    {
    }
}
