namespace Daldevel.RemoteDesktopManager.Business
{
    public class WebCustomAutoFillHtmlItem
    {
    }
}
