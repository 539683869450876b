/*
 * Result of a Zoho password prompt: the password, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IZohoLoginResult
    {
        bool Cancel { get; }
        string Password { get; }
    }
}
