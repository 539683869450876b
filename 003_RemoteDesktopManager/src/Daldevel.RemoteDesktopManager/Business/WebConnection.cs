namespace Daldevel.RemoteDesktopManager.Business
{
    public class WebConnection
    {
    }
}
