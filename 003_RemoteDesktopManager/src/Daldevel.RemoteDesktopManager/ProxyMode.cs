namespace Daldevel.RemoteDesktopManager
{
    public enum ProxyMode
    {
        GlobalProxySettings,
        LinkedProxy,
        CustomProxy,
        Specify,
    }
}
