namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRebexTargetTypeResult
    {
    }
}
