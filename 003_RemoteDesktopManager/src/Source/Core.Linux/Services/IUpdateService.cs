/*
 * Contract for checking for updates, with automatic and silent flags or without.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUpdateService: IService
    {
        void CheckForUpdateAsync(bool isAutoUpdate, bool silent);

        void CheckForUpdate();
    }
}
