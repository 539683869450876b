namespace Daldevel.RemoteDesktopManager.Business
{
    public class OpenedConnection
    {
    }
}
