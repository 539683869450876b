namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IKeeperTwoFactorResult
    {
    }
}
