namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IApplicationDescriptor
    {
        string ApplicationTag { get; }
    }
}
