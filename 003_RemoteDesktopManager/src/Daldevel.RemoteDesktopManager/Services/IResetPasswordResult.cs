namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IResetPasswordResult
    {
    }
}
