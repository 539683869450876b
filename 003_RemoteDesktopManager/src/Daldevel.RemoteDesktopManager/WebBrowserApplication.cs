namespace Daldevel.RemoteDesktopManager
{
    public enum WebBrowserApplication
    {
        Default,
    }
}
