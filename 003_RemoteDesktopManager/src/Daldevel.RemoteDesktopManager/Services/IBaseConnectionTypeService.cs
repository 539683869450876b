namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseConnectionTypeService
    {
    }
}
