namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IChangeVaultPasswordResult
    {
    }
}
