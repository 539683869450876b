/*
 * Carries credentials from a login prompt, with a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserLoginResult
    {
        bool Cancel { get; }
        string Domain { get; }
        string Password { get; }
        string UserName { get; }
    }
}
