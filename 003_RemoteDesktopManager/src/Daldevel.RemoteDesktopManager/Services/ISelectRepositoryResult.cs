namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectRepositoryResult
    {
        bool Canceled { get; }

        Business.Entities.RepositoryEntity Repository { get; }
    }
}
