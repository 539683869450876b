namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAwsCreateConnectionOptionsResult
    {
    }
}
