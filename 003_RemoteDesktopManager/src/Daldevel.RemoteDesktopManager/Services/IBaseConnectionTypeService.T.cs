namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IBaseConnectionTypeService<TType, TDescriptor> : IBaseConnectionTypeService
    {
    }
}
