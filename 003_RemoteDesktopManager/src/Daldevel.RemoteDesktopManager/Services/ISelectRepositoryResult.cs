namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectRepositoryResult
    {
    }
}
