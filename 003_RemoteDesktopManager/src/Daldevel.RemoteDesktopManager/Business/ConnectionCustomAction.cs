namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionCustomAction
    {
    }
}
